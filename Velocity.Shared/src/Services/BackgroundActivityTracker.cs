/*
 * Keeps a list of running background activities and mirrors them into a shared status view model
 * as a message and an overall progress value. BeginActivity registers an activity and bundles
 * three things into one composite disposable: an app lock, a callback that removes the activity,
 * and a subscription that recomputes progress whenever the activity's PercentComplete changes.
 * Disposing that composite releases the lock, removes the activity, refreshes the message and ends
 * the subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using Velocity.Shared.Framework.Reactive;
using Velocity.Shared.ViewModels;

namespace Velocity.Shared.Services
{
    public class BackgroundActivityTracker : IBackgroundActivityTracker
    {
        private readonly IApplicationLifetime _appLifetime;
        private readonly IStatusViewModel _statusVm;

        /// <summary>
        /// Ordered by start time; the last entry is the newest and supplies the status text.
        /// </summary>
        private readonly List<BackgroundActivityViewModel> _backgroundActivities = new List<BackgroundActivityViewModel>();

        public BackgroundActivityTracker(IApplicationLifetime appLifetime, IStatusViewModel statusVm)
        {
            _appLifetime = appLifetime;
            _statusVm = statusVm;
        }

        public BackgroundActivityScope BeginActivity(string status)
        {
            var activity = new BackgroundActivityViewModel { Status = status };
            _backgroundActivities.Add(activity);
            UpdateMessage();

            var disposable = new CompositeDisposable();
            disposable.Add(_appLifetime.LockApp());
            disposable.Add(Disposable.Create(() => NotifyActivityComplete(activity)));
            // Progress is recomputed only on PercentComplete changes, not when an activity is
            // added.
            disposable.Add(activity.WatchProperty(a => a.PercentComplete).Subscribe(a => UpdatePercentComplete()));
            return new BackgroundActivityScope(activity, disposable);
        }

        internal void NotifyActivityComplete(BackgroundActivityViewModel backgroundActivity)
        {
            _backgroundActivities.Remove(backgroundActivity);
            UpdateMessage();
            // Progress is not recomputed while other activities remain; it resets only once the
            // list is empty.
            if (_backgroundActivities.Count == 0)
                _statusVm.Progress = 0;
        }

        private void UpdatePercentComplete()
        {
            // Activities with a negative PercentComplete are left out of the average.
            var runningActivities = _backgroundActivities.Where(a => a.PercentComplete >= 0).ToList();
            // Averages the included activities; 30 and 70 give (100 / 200) * 100 = 50. With none
            // included the progress is 0.
            var totalPercentComplete = runningActivities.Count == 0 ? 0 : (int) ((runningActivities.Sum(a => a.PercentComplete) / (runningActivities.Count * 100d)) * 100);
            _statusVm.Progress = totalPercentComplete;
        }

        private void UpdateMessage()
        {
            int count = _backgroundActivities.Count;
            if (count == 0)
            {
                _statusVm.StatusMessage = "";
                return;
            }

            // With three activities whose newest status is "Saving", the message is "Saving and 2
            // others"; with two it is "Saving and 1 other".
            string message = _backgroundActivities[count - 1].Status;
            if (count > 1)
                message += string.Format(" and {0} other{1}", count - 1, count > 2 ? "s" : "");

            _statusVm.StatusMessage = message;
        }
    }
}
