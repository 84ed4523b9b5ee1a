/*
 * Holds one docset's feed metadata as filled in by serialization. After deserializing, a blank
 * friendly name is derived from the file name of the source.
 */
using System.IO;
using System.Runtime.Serialization;

namespace Velocity.Shared.Models
{
	public class DocsetFeedEntry
	{
		public string Source { get; set; }
		public string FriendlyName { get; set; }
		public string IconId { get; set; }
		public string[] Aliases { get; set; }
		public string[] Hosts { get; set; }
		public bool Internal { get; set; }
		public string Redirect { get; set; }

		[OnDeserialized]
		internal void OnDeserializedMethod(StreamingContext context)
		{
			if (string.IsNullOrWhiteSpace(FriendlyName))
			{
				// For example, a Source of "dir/Foo_Bar.xml" becomes "Foo Bar".
				FriendlyName = Path.GetFileNameWithoutExtension(Source).Replace('_', ' ');
			}
		}
	}
}
