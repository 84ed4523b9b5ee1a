/*
 * Update request stages; values run 0 to 3, from Requested to Completed.
 */
namespace Velocity.Shared.Models
{
    public enum DocsetUpdateStatus
    {
        Requested,
        OldDocsetRemoved,
        Downloaded,
        Completed
    }
}
