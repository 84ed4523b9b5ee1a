using System;

namespace Velocity.Shared.ViewModels
{
    /// <summary>
    /// Represents the global viewmodel that takes snapshot of what the current URL is,
    /// and can produce a status message for displaying at the bottom.
    /// </summary>
    public interface IStatusViewModel
    {
        string StatusMessage { get; set; }

        /// <summary>
        /// Progress of the current operation, shown beside StatusMessage.
        /// </summary>
        int Progress { get; set; }
    }
}
