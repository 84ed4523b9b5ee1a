/*
 * Empties the context menu model before it is shown, so right-clicking in the page offers no menu
 * items at all.
 */
using System.Windows.Forms;
using Xilium.CefGlue;
using Xilium.CefGlue.WindowsForms;

namespace Velocity.Cef
{
    public class VelocityCefContextMenuHandler : CefContextMenuHandler
    {
        protected override void OnBeforeContextMenu(CefBrowser browser, CefFrame frame, CefContextMenuParams state, CefMenuModel model)
        {
            model.Clear();
        }
    }
}
