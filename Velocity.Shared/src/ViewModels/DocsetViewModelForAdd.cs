/*
 * Represents one available docset family in the add-docsets list and mirrors install status and
 * progress from whichever object is doing the work. Attaching to a managed docset returns a
 * subscription the caller owns; attaching to an installing activity instead keeps the subscription
 * in an internal SerialDisposable, so a new activity replaces the previous one. When an activity
 * reports completion, that internal subscription is torn down and the status becomes Installed.
 */
using System;
using System.Reactive.Disposables;
using System.Threading;
using Velocity.Shared.Framework;
using Velocity.Shared.Framework.Reactive;
using Velocity.Shared.Models;

namespace Velocity.Shared.ViewModels
{
    public class DocsetViewModelForAdd : NotifyPropertyChangedBase, IDisposable
    {
        /// <summary>
        /// Created lazily by EnsureSubs and set back to null when an activity completes.
        /// </summary>
        private SerialDisposable _subs;
        private DocsetStatus _status;
        private int _progress;

        public DocsetViewModelForAdd(AvailableDocsetFamily availableDocsetFamily)
        {
            AvailableDocsetFamily = availableDocsetFamily;
        }

        public AvailableDocsetFamily AvailableDocsetFamily { get; private set; }

        #region static properties

        public string Title { get; set; }
        public string ImageId { get; set; }

        #endregion

        #region installed properties

        public DocsetStatus Status
        {
            get { return _status; }
            set { this.SetProperty(ref _status, "Status", value); }
        }

        public int Progress
        {
            get { return _progress; }
            set { this.SetProperty(ref _progress, "Progress", value); }
        }

        public string Version { get; set; }
        public string AvailableVersion { get; set; }
        public byte[] Icon { get; set; }
        public byte[] Icon2x { get; set; }

        #endregion

        /// <summary>
        /// Unlike the activity overload, nothing is stored here; the caller must dispose the result
        /// to stop updates.
        /// </summary>
        public IDisposable Attach(ManagedDocset managedDocset)
        {
            return new CompositeDisposable(
                managedDocset.WatchProperty(d => d.ActivityProgress).Subscribe(v => Progress = v),
                managedDocset.WatchProperty(d => d.Status).Subscribe(v => Status = v)
            );
        }

        public void Attach(InstallingDocsetActivity activity)
        {
            EnsureSubs();

            // Assigning to the SerialDisposable disposes the previous activity's subscriptions
            // before the new ones take over.
            _subs.Disposable = new CompositeDisposable(
                activity.WatchProperty(a => a.Progress).Subscribe(v => Progress = v),
                activity.WatchProperty(a => a.Status).Subscribe(v => Status = ConvertStatus(v))
                );
        }

        /// <summary>
        /// A cancelled install maps back to Available so the docset can be offered again; any
        /// unlisted status throws.
        /// </summary>
        private DocsetStatus ConvertStatus(InstallingDocsetStatus status)
        {
            switch (status)
            {
                case InstallingDocsetStatus.Downloading:
                    return DocsetStatus.Downloading;
                case InstallingDocsetStatus.Installing:
                    return DocsetStatus.Installing;
                case InstallingDocsetStatus.Cancelled:
                    return DocsetStatus.Available;
                case InstallingDocsetStatus.Complete:
                    // Detaches and disposes the current SerialDisposable, ending the activity
                    // subscriptions; a later Attach creates a fresh one through EnsureSubs.
                    Interlocked.Exchange(ref _subs, null).Dispose();
                    return DocsetStatus.Installed;
                default:
                    throw new ArgumentOutOfRangeException("status", status, null);
            }
        }

        public void EnsureSubs()
        {
            _subs = _subs ?? new SerialDisposable();
        }

        public void Dispose()
        {
            _subs?.Dispose();
        }
    }
}
