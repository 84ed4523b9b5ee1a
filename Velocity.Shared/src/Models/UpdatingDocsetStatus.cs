/*
 * States reported for a docset being updated; same members as InstallingDocsetStatus.
 */
namespace Velocity.Shared.Models
{
    public enum UpdatingDocsetStatus
    {
        Downloading,
        Installing,
        Cancelled,
        Complete
    }
}
