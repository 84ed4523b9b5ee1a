/*
 * Checks for docset updates, optionally forced and cancellable, and exposes a switch for automatic
 * updates.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Velocity.Shared.Services
{
    public interface IDocsetUpdateService
    {
        Task CheckForUpdatesAsync(bool force, CancellationToken ct);
        Task CheckForUpdatesWaitAsync();
        bool AutoUpdate { get; set; }
    }
}
