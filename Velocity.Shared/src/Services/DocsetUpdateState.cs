/*
 * Holds one docset's update progress: its family and available docset, library key, status,
 * download path and install result.
 */
using Velocity.Shared.Models;

namespace Velocity.Shared.Services
{
	public class DocsetUpdateState
	{
		public AvailableDocsetFamily DocsetFamily { get; set; }
		public AvailableDocset AvailableDocset { get; set; }

		public int LibraryKey { get; set; }
		public DocsetUpdateStatus Status { get; set; }
		public string DownloadPathName { get; set; }
		public DocsetInstallResult InstallResult { get; set; }

	}
}
