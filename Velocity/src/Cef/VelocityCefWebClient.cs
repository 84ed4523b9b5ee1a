/*
 * Supplies the handlers the browser asks its client for. The request handler comes from an
 * injected factory bound to the same browser. The context menu, focus, keyboard and find handlers
 * are created once per client, and each getter returns the same instance for the client's
 * lifetime.
 */
using System;
using Xilium.CefGlue;
using Xilium.CefGlue.WindowsForms;

namespace Velocity.Cef
{
    public class VelocityCefWebClient : CefWebClient
    {
        private readonly CefContextMenuHandler _contextMenuHandler;
        private readonly CefFocusHandler _focusHandler;
        private readonly CefRequestHandler _requestHandler;
        private readonly VelocityCefKeyboardHandler _keyboardHandler;
        private readonly VelocityCefFindHandler _findHandler;

        public VelocityCefWebClient(CefWebBrowser core, Func<CefWebBrowser, CefRequestHandler> requestHandlerFactory)
            : base(core)
        {
            // The request handler gets the browser so it can wait for LoadingStateChange after
            // prompting for proxy credentials.
            _requestHandler = requestHandlerFactory(core);
            _focusHandler = new VelocityCefFocusHandler();
            _contextMenuHandler = new VelocityCefContextMenuHandler();
            _keyboardHandler = new VelocityCefKeyboardHandler();
            _findHandler = new VelocityCefFindHandler();
        }

        protected override CefContextMenuHandler GetContextMenuHandler()
        {
            return _contextMenuHandler;
        }

        protected override CefFocusHandler GetFocusHandler()
        {
            return _focusHandler;
        }

        protected override CefRequestHandler GetRequestHandler()
        {
            return _requestHandler;
        }

        protected override bool OnProcessMessageReceived(CefBrowser browser, CefProcessId sourceProcess, CefProcessMessage message)
        {
            // Only messages named "Response" are acted on; any other name is ignored.
            if (message.Name == "Response")
            {
                message.ResponseReceived();
            }

            // Returns true for every message, recognised or not, telling CEF the message was
            // handled.
            return true;
        }

        protected override CefKeyboardHandler GetKeyboardHandler()
        {
            return _keyboardHandler;
        }

        protected override CefFindHandler GetFindHandler()
        {
            return _findHandler;
        }
    }
}
