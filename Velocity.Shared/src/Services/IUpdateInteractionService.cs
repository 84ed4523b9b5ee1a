using System;

namespace Velocity.Shared.Services
{
    /// <summary>
    /// Handles update interactions: checking for updates, starting them, and notifying users of errors.
    /// </summary>
    public interface IUpdateInteractionService
    {
        /// <summary>
        /// Called when checking for updates throws; the bool is the handler's answer to the error.
        /// </summary>
        bool OnCheckException(Exception e);

        /// <summary>
        /// Asks whether to download the described update; Cancel, Accept or Decline.
        /// </summary>
        UpdateResponseType OnDownloadNeeded(UpdateInformation updateInfo);

        /// <summary>
        /// Same contract as OnCheckException, for failures during the download.
        /// </summary>
        bool OnDownloadException(Exception e);

        /// <summary>
        /// Should we go ahead and run the update after the download?
        /// </summary>
        UpdateResponseType OnInstallNeeded(UpdateInformation updateInfo);
    }

    public enum UpdateResponseType
    {
        /// <summary>
        /// Do nothing.
        /// </summary>
        Cancel,

        /// <summary>
        /// Carry on with the download or install.
        /// </summary>
        Accept,

        Decline
    }
}
