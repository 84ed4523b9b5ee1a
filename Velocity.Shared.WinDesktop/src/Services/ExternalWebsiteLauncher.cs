using System.Diagnostics;
using Velocity.Shared.Services;

namespace Velocity.Shared.WinDesktop.Services {
	public class ExternalWebsiteLauncher : IExternalWebsiteLauncher {
		public void OpenPage(string url) {
			// If the shell cannot start the URL, explorer.exe is used to open it instead.
			var psi = new ProcessStartInfo(url);
			try {
				Process.Start(psi);
			} catch {
				Process.Start("explorer.exe", psi.FileName);
			}
		}
	}
}
