/*
 * Result of an update check: current version, available version and a support URL, set only by the
 * constructor.
 */
namespace Velocity.Shared.Services
{
	public class UpdateInformation
	{
		public UpdateInformation(string currentVersion, string availableVersion, string supportUrl)
		{
			CurrentVersion = currentVersion;
			AvailableVersion = availableVersion;
			SupportUrl = supportUrl;
		}

		public string CurrentVersion { get; private set; }
		public string AvailableVersion { get; private set; }
		public string SupportUrl { get; private set; }
	}
}
