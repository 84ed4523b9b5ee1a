/*
 * States reported for a docset being installed, including Cancelled and Complete.
 */
namespace Velocity.Shared.Models
{
    public enum InstallingDocsetStatus
    {
        Downloading,
        Installing,
        Cancelled,
        Complete
    }
}
