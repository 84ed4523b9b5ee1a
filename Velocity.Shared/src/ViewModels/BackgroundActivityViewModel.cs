/*
 * Holds a status text and a completion percentage for one background activity. Changes are raised
 * through the base class's SetProperty so bound views update, and Initialize does nothing.
 */
using Velocity.Shared.Framework;

namespace Velocity.Shared.ViewModels
{
    public class BackgroundActivityViewModel : NotifyPropertyChangedBase, IViewModel
    {
        public void Initialize()
        {
            
        }

        private string _status;
        public string Status
        {
            get { return _status; }
            set { SetProperty(ref _status, "Status", value); }
        }

        private int _percentComplete;
        public int PercentComplete
        {
            get { return _percentComplete; }
            set { SetProperty(ref _percentComplete, "PercentComplete", value); }
        }
    }
}
