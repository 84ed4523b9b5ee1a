/*
 * Provides an asynchronous, cancellable wait that yields an IDisposable for downloads.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Velocity.Shared.Services
{
    public interface IDownloadThrottle
    {
        Task<IDisposable> WaitAsync(CancellationToken ct);
    }
}
