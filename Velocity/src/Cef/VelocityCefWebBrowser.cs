/*
 * Extends the CefGlue browser control so its web client comes from an injected factory. Address,
 * loading-state, load start, load end and load error notifications are written to the verbose log
 * before being passed to the base.
 */
using System;
using System.Windows.Forms;
using Serilog;
using Xilium.CefGlue.WindowsForms;

namespace Velocity.Cef
{
    public class VelocityCefWebBrowser : CefWebBrowser
    {
        private readonly Func<CefWebBrowser, CefWebClient> _cefWebClientFactory;

        public VelocityCefWebBrowser(Func<CefWebBrowser, CefWebClient> cefWebClientFactory)
        {
            _cefWebClientFactory = cefWebClientFactory;

            // Keeps the browser control out of the form's Tab order.
            TabStop = false;
        }

        /// <summary>
        /// Autofac can build this Func from the registrations in VelocityCefModule, passing this
        /// browser as the client's CefWebBrowser argument. That ties the client, and the request
        /// handler it creates, to this browser.
        /// </summary>
        protected override CefWebClient CreateWebClient()
        {
            return _cefWebClientFactory(this);
        }

        protected override void OnAddressChanged(AddressChangedEventArgs e)
        {
            // The @ operator makes Serilog record the event args' properties rather than their
            // ToString text.
            Log.Verbose("{@OnAddressChanged}", e);
            base.OnAddressChanged(e);
        }

        protected override void OnLoadingStateChange(LoadingStateChangeEventArgs e)
        {
            Log.Verbose("{@OnLoadStateChanged}", e);
            base.OnLoadingStateChange(e);
        }

        protected override void OnLoadStart(LoadStartEventArgs e)
        {
            Log.Verbose("{@OnLoadStart}", e);
            base.OnLoadStart(e);
        }

        protected override void OnLoadEnd(LoadEndEventArgs e)
        {
            Log.Verbose("{@OnLoadEnd}", e);
            base.OnLoadEnd(e);
        }
        
        protected override void OnLoadError(LoadErrorEventArgs e)
        {
            Log.Verbose("{@OnLoadError}", e);
            base.OnLoadError(e);
        }
    }
}
