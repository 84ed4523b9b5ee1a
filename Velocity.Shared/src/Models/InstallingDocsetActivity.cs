/*
 * Activity for a running docset install: it holds the install task, and Status is set through the
 * inherited SetProperty under the name "Status".
 */
using System.Threading.Tasks;
using Velocity.Shared.Activities;

namespace Velocity.Shared.Models
{
    public class InstallingDocsetActivity : ActivityBase
    {
        private InstallingDocsetStatus _status;

        public InstallingDocsetActivity(Task installTask)
        {
            InstallTask = installTask;
        }

        public Task InstallTask { get; private set; }

        public InstallingDocsetStatus Status
        {
            get { return _status; }
            set { SetProperty(ref _status, "Status", value); }
        }
    }
}
