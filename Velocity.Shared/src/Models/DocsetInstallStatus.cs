/*
 * Install request stages; values run 0 to 2, from Requested to Completed.
 */
namespace Velocity.Shared.Models
{
    public enum DocsetInstallStatus
    {
        Requested,
        Downloaded,
        Completed
    }
}
