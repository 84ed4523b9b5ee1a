/*
 * Holds an activity's description and integer progress, passing each new value with its property
 * name to SetProperty so change notifications are raised; its CancellationToken is always
 * CancellationToken.None.
 */
namespace Velocity.Shared.Activities
{
    using System.Threading;

    using Velocity.Shared.Framework;

    public class ActivityBase : NotifyPropertyChangedBase
    {
        private int _progress;
        private string _description;

        public CancellationToken CancellationToken
        {
            get { return CancellationToken.None; }
        }

        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, "Description", value); }
        }

        public int Progress
        {
            get { return _progress; }
            set { SetProperty(ref _progress, "Progress", value); }
        }
    }
}
