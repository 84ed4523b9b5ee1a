/*
 * Activity for a running docset update: it holds the update task, and Status goes through the
 * inherited SetProperty under the name "Status".
 */
using System.Threading.Tasks;
using Velocity.Shared.Activities;

namespace Velocity.Shared.Models
{
    public class UpdatingDocsetActivity : ActivityBase
    {
        private UpdatingDocsetStatus _status;

        public UpdatingDocsetActivity(Task updateTask)
        {
            UpdateTask = updateTask;
        }

        public Task UpdateTask { get; }

        public UpdatingDocsetStatus Status
        {
            get { return _status; }
            set { SetProperty(ref _status, "Status", value); }
        }
    }
}
