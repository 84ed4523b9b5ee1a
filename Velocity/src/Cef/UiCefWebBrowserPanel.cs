using System.Windows.Forms;

namespace Velocity.Cef
{
    /// <summary>
    /// Panel set aside for a browser on a settings page; the settings page keeps it hidden.
    /// </summary>
    public class UiCefWebBrowserPanel : Panel
    {
    }
}
