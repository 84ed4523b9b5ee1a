/*
 * Cancellable asynchronous wait yielding an IDisposable, the install counterpart of
 * IDownloadThrottle.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Velocity.Shared.Services
{
    public interface IInstallThrottle
    {
        Task<IDisposable> WaitAsync(CancellationToken ct);
    }
}
