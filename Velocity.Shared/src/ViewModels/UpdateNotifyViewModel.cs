/*
 * Shows the current and available versions from an UpdateInformation, and ReleaseNotes opens the
 * support page through the website launcher.
 */
namespace Velocity.Shared.ViewModels
{
    using Services;

    public class UpdateNotifyViewModel : IViewModel
    {
        private readonly IExternalWebsiteLauncher _websiteLauncher;
        private readonly string _supportUrl;

        public UpdateNotifyViewModel(UpdateInformation updateInfo, IExternalWebsiteLauncher websiteLauncher)
        {
            AvailableVersion = updateInfo.AvailableVersion;
            CurrentVersion = updateInfo.CurrentVersion;
            _supportUrl = updateInfo.SupportUrl;
            _websiteLauncher = websiteLauncher;
        }

        public void Initialize()
        {
        }

        public string CurrentVersion { get; private set; }

        public string AvailableVersion { get; private set; }

        public void ReleaseNotes()
        {
            // For current version 2.1 the page opened is the support URL followed by "?cv=2.1";
            // the version is appended as plain text without escaping.
            _websiteLauncher.OpenPage(_supportUrl + "?cv=" + CurrentVersion);
        }
    }
}
