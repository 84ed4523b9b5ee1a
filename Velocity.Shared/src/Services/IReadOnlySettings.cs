/*
 * Read-only view of the developer-mode and automatic docset update flags.
 */
namespace Velocity.Shared.Services
{
    public interface IReadOnlySettings
    {
        bool DevMode { get; }
        bool AutoUpdateDocsets { get; }
    }
}
