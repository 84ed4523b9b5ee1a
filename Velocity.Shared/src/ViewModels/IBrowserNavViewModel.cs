using System;

namespace Velocity.Shared.ViewModels
{
    /// <summary>
    /// Represents the global viewmodel that takes snapshot of what the current URL is,
    /// and can produce a status message for displaying at the bottom.
    /// </summary>
    public interface IBrowserNavViewModel
    {
        /// <summary>
        /// Set by the browser view so the view model can ask it to load a URL, go back or go
        /// forward.
        /// </summary>
        Action<string> OnLoadUrl { get; set; }
        /// <summary>
        /// Should only be invoked when CanBackward is true.
        /// </summary>
        Action OnBack { get; set; }
        /// <summary>
        /// Should only be invoked when CanForward is true.
        /// </summary>
        Action OnForward { get; set; }

        /// <summary>
        /// Whether or not the browser is able to go forward.
        /// </summary>
        bool CanForward { get; set; }

        /// <summary>
        /// Whether or not the browser is able to go backwards.
        /// </summary>
        bool CanBackward { get; set; }

        /// <summary>
        /// Reports that the URL has been changed, so that we can report accurate
        /// status.
        /// </summary>
        /// <param name="url"></param>
        void NotifyUrlChange(string url);

        /// <summary>
        /// Gets or sets the current web page title.
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// Gets or sets the current status message.
        /// </summary>
        string Status { get; set; }
    }
}
