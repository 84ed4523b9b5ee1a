/*
 * Stops the browser from taking focus when a page navigation tries to set it, since returning true
 * cancels that focus change. Focus requests from any other source are left to the base handler.
 */
using System.Windows.Forms;
using Xilium.CefGlue;
using Xilium.CefGlue.WindowsForms;

namespace Velocity.Cef
{
    public class VelocityCefFocusHandler : CefFocusHandler
    {
        protected override bool OnSetFocus(CefBrowser browser, CefFocusSource source)
        {
            switch (source)
            {
                case CefFocusSource.Navigation:
                    return true;
                default:
                    return base.OnSetFocus(browser, source);
            }
        }
    }
}
