using System.Collections.Generic;
using PlistCS;
using System.IO;

namespace Velocity.Shared.WinDesktop {
	public class PListProvider : IPlistProvider {
		public IDictionary<string, object> GetPlist(string fileName) {
			using (var stream = File.OpenRead(fileName)) {
				// The cast throws if the plist root is not a dictionary; the file stream is closed
				// before the result is returned.
				return (IDictionary<string, object>)Plist.readPlist(stream, plistType.Auto);
			}
		}
	}
}
