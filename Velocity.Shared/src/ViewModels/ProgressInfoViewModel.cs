/*
 * Holds a status text and a completion percentage for a progress display, each stored through
 * SetProperty so bound views follow updates; Initialize does nothing.
 */
using Velocity.Shared.Framework;
using Velocity.Shared.Models;
using Velocity.Shared.Services;
using Serilog;

namespace Velocity.Shared.ViewModels
{
    public class ProgressInfoViewModel : NotifyPropertyChangedBase, IViewModel
    {
        string _status;
        int _percentComplete;

        public void Initialize()
        {
        }
        public string Status
        {
            get { return _status; }
            set { SetProperty(ref _status, "Status", value); }
        }

        /// <summary>
        /// Stored as given, with no range check.
        /// </summary>
        public int PercentComplete
        {
            get { return _percentComplete; }
            set { SetProperty(ref _percentComplete, "PercentComplete", value); }
        }
    }
}
