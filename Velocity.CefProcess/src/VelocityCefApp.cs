/*
 * Gives CEF one render-process handler, created once per app object and returned on every request.
 */
using Xilium.CefGlue;

namespace Velocity.CefProcess
{
    public class VelocityCefApp : CefApp
    {
        readonly CefRenderProcessHandler _renderProcessHandler = new VelocityRenderProcessHandler();

        protected override CefRenderProcessHandler GetRenderProcessHandler()
        {
            return _renderProcessHandler;
        }
    }
}
