/*
 * Shows an alert with a message and a caption.
 */
namespace Velocity.Shared.Services
{
    public interface IMessageBoxService
    {
        void ShowAlert(string message, string caption);
    }
}
