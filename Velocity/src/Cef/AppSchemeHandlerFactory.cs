using System.IO;
using Xilium.CefGlue;

namespace Velocity.Cef
{
    /// <summary>
    /// Handler factory of the app domain (http://app.velocity/). No page is served there, so every request
    /// is answered as not found.
    /// </summary>
    public class AppSchemeHandlerFactory : CefSchemeHandlerFactory
    {
        protected override CefResourceHandler Create(CefBrowser browser, CefFrame frame, string schemeName, CefRequest request)
        {
            return new NotFoundResourceHandler();
        }

        private class NotFoundResourceHandler : CefResourceHandler
        {
            protected override bool ProcessRequest(CefRequest request, CefCallback callback)
            {
                return false;
            }

            protected override void GetResponseHeaders(CefResponse response, out long responseLength, out string redirectUrl)
            {
                responseLength = 0;
                redirectUrl = null;
            }

            protected override bool ReadResponse(Stream response, int bytesToRead, out int bytesRead, CefCallback callback)
            {
                bytesRead = 0;
                return false;
            }

            protected override void Cancel()
            {
            }
        }
    }
}
