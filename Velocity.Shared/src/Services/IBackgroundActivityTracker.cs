/*
 * Starts a background activity with a status text and returns its scope.
 */
namespace Velocity.Shared.Services
{
    public interface IBackgroundActivityTracker
    {
        BackgroundActivityScope BeginActivity(string status);
    }
}
