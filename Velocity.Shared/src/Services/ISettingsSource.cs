/*
 * Exposes the current settings through a read-only settings interface.
 */
using Velocity.Shared.Models;

namespace Velocity.Shared.Services
{
    public interface ISettingsSource
    {
        IReadOnlySettings Settings { get; }
    }
}
