/*
 * Docset state shown while it is managed. Status and ActivityProgress go through the inherited
 * SetProperty with their property names. Identifier, version and the latest flag are plain
 * auto-properties with no such call.
 */
using Velocity.Shared.Framework;
using Velocity.Shared.ViewModels;

namespace Velocity.Shared.Models
{
    public class ManagedDocset : NotifyPropertyChangedBase
    {
        private DocsetStatus _status;
        private int _activityProgress;

        public string DocsetIdentifier { get; set; }
        public bool Latest { get; set; }
        public string Version { get; set; }

        public DocsetStatus Status
        {
            get { return _status; }
            set { SetProperty(ref _status, "Status", value); }
        }

        public int ActivityProgress
        {
            get { return _activityProgress; }
            set { SetProperty(ref _activityProgress, "ActivityProgress", value); }
        }
    }
}
