using System;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using Nito.AsyncEx;
using Velocity.Shared.Framework;

namespace Velocity.Shared.Services
{
    /// <summary>
    /// Throttle for concurrent downloads.
    /// </summary>
    public class DownloadThrottle : IDownloadThrottle
    {
        readonly AsyncSemaphore _downloadThrottle;

        /// <summary>
        /// Creates the <see cref="DownloadThrottle"/>.  Up to four downloads are allowed to happen
        /// at a time.
        /// </summary>
        public DownloadThrottle()
            : this(4)
        {
        }

        /// <summary>
        /// Creates the <see cref="DownloadThrottle"/>.
        /// </summary>
        /// <param name="maxConcurrentDownloads">The number of concurrent downloads threads which can be executed.</param>
        public DownloadThrottle(int maxConcurrentDownloads)
        {
            // AsyncSemaphore takes a starting count; a count of zero makes every WaitAsync wait
            // until Release is called.
            _downloadThrottle = new AsyncSemaphore(maxConcurrentDownloads);
        }

        /// <summary>
        /// <see cref="IDownloadThrottle.WaitAsync"/>
        /// </summary>
        public async Task<IDisposable> WaitAsync(CancellationToken ct)
        {
            // The returned token releases the slot when it is disposed. If the wait was cancelled
            // or faulted, no slot was taken, and the cancellation or fault goes to the caller.
            return await _downloadThrottle
                .WaitAsync(ct)
                .ContinueWith(
                    t => { t.GetAwaiter().GetResult(); return Disposable.Create(() => _downloadThrottle.Release()); },
                    TaskContinuationOptions.ExecuteSynchronously
                );
        }
    }
}
