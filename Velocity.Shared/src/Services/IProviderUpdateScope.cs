/*
 * Exposes an initialization task and a cancellable update-status query by id and legacy version.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Velocity.Shared.Services
{
    using Velocity.Shared.Models;

    public interface IProviderUpdateScope
    {
        Task Initialized { get; }
        Task<UpdateStatusResult> GetUpdateStatus(string id, string legacyVersion, CancellationToken ct);
    }
}
