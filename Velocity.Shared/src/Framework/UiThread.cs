/*
 * Remembers the synchronization context of the thread that calls Initialize and runs work on it.
 * Run executes directly when the caller is already on that context; otherwise it schedules the
 * work there and blocks until it finishes. Queue posts without waiting, and ObserveOnUiThread
 * moves Rx notifications onto that context. Initialize has to run first, on the UI thread.
 */
namespace Velocity.Shared.Framework
{
    using System;
    using System.Reactive.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    public static class UiThread
    {
        public static void Initialize()
        {
            _uiContext = SynchronizationContext.Current;
            _taskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
        }

        /// <summary>
        /// On the scheduled path, an exception thrown by action surfaces as an AggregateException
        /// from Result.
        /// </summary>
        public static T Run<T>(Func<T> action)
        {
            return SynchronizationContext.Current == _uiContext
                ? action()
                : Task<T>.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, _taskScheduler).Result;
        }

        public static void Run(Action action)
        {
            if (SynchronizationContext.Current == _uiContext)
                action();
            else
                Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, _taskScheduler).Wait();
        }

        /// <summary>
        /// Returns at once; action runs later on the UI context, and its exceptions do not reach
        /// this caller.
        /// </summary>
        public static void Queue(Action action)
        {
            _uiContext.Post(_ => action(), null);
        }

        public static IObservable<T> ObserveOnUiThread<T>(this IObservable<T> o)
        {
            return o.ObserveOn(_uiContext);
        }

        private static SynchronizationContext _uiContext;
        private static TaskScheduler _taskScheduler;
    }
}
