/*
 * Receives find-in-page results and ignores them, giving the web client a find handler that takes
 * no action.
 */
using System.Windows.Forms;
using Xilium.CefGlue;
using Xilium.CefGlue.WindowsForms;

namespace Velocity.Cef
{
    public class VelocityCefFindHandler : CefFindHandler
    {
        protected override void OnFindResult(CefBrowser browser, int identifier, int count, CefRectangle selectionRect, int activeMatchOrdinal, bool finalUpdate)
        {
        }
    }
}
