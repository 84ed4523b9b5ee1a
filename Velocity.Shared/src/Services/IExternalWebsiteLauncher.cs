/*
 * Opens a web page given its URL.
 */
namespace Velocity.Shared.Services
{
    public interface IExternalWebsiteLauncher
    {
        void OpenPage(string url);
    }
}
