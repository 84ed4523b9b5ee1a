/*
 * Creates a new handler per request on its scheme, so each request gets its own buffer and read
 * position, always with the vs2013dark theme.
 */
using Xilium.CefGlue;

namespace Velocity.Cef
{
    public class InternalSchemeHandlerFactory : CefSchemeHandlerFactory
    {
        protected override CefResourceHandler Create(CefBrowser browser, CefFrame frame, string schemeName, CefRequest request)
        {
            return new InternalCefResourceHandler("vs2013dark");
        }
    }
}
