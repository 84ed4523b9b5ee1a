/*
 * Loads and saves the docset library, exposes an AsyncLock for changes, and applies updates
 * through a delegate.
 */
using System.Threading.Tasks;
using Nito.AsyncEx;
using Velocity.Shared.Models;

namespace Velocity.Shared.Services
{
    public interface IDocsetLibraryAccess
    {
        Task<DocsetLibrary> GetLibraryAsync();
        Task SaveAsync();
        AsyncLock ChangeLock { get; }
        Task UpdateLibraryAsync(System.Action<DocsetLibrary> updater);
    }
}
