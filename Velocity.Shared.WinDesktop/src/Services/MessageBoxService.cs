using DevExpress.XtraEditors;
using Velocity.Shared.Services;

namespace Velocity.Shared.WinDesktop.Services
{
    public class MessageBoxService : IMessageBoxService
    {
        /// <summary>
        /// Uses the DevExpress message box so it matches the application's styling.
        /// </summary>
        public void ShowAlert(string message, string caption)
        {
            XtraMessageBox.Show(message, caption);
        }
    }
}
