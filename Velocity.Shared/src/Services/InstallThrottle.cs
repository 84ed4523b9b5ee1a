using System;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using Nito.AsyncEx;
using Velocity.Shared.Framework;

namespace Velocity.Shared.Services
{
    /// <summary>
    /// Throttle for concurrent installs and uninstalls.
    /// </summary>
    public class InstallThrottle : IInstallThrottle
    {
        readonly AsyncSemaphore _installThrottle;

        /// <summary>
        /// Creates the <see cref="InstallThrottle"/>.  Up to four installing threads are allowed to happen
        /// at a time.
        /// </summary>
        public InstallThrottle()
            : this(4)
        {
        }

        /// <summary>
        /// Creates the <see cref="InstallThrottle"/>.
        /// </summary>
        /// <param name="maxConcurrentInstalls">The number of concurrent uninstall/installing threads which can be executed.</param>
        public InstallThrottle(int maxConcurrentInstalls)
        {
            // The default constructor uses four slots, and the same slot count limits installs and
            // uninstalls together.
            _installThrottle = new AsyncSemaphore(maxConcurrentInstalls);
        }

        /// <summary>
        /// <see cref="IInstallThrottle.WaitAsync"/>
        /// </summary>
        public async Task<IDisposable> WaitAsync(CancellationToken ct)
        {
            // A slot is released only when the wait completed successfully; a cancelled wait
            // yields a no-op disposable, so callers can dispose the result either way.
            return await _installThrottle
                .WaitAsync(ct)
                .ContinueWith(
                    t => t.Status == TaskStatus.RanToCompletion ? Disposable.Create(() => _installThrottle.Release()) : Disposable.Empty,
                    TaskContinuationOptions.ExecuteSynchronously
                );
        }
    }
}
