/*
 * Records one docset install's progress between steps: the docset, its status, the archive path
 * and the install result.
 */
using Velocity.Shared.Models;

namespace Velocity.Shared.Services
{
	public class DocsetInstallState
	{
		public AvailableDocsetFamily DocsetFamily { get; set; }
		public AvailableDocset AvailableDocset { get; set; }
		public DocsetInstallStatus Status { get; set; }
		public string DownloadPathName { get; set; }
		public DocsetInstallResult InstallResult { get; set; }
	}
}
