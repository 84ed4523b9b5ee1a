/*
 * Logs navigations and most resource loads, and answers proxy authentication challenges. A
 * credential stored for the proxy host is used directly. Otherwise the user is prompted, and the
 * entered credential is kept until the browser's next loading-state change, which passes it to
 * ConfirmResult and removes that one-time event subscription. Non-proxy challenges and cancelled
 * prompts return false.
 */
using Velocity.Shared.ProxyCredentials;
using Xilium.CefGlue;
using Xilium.CefGlue.WindowsForms;
using Serilog;

namespace Velocity.Cef
{
    public class VelocityCefRequestHandler : CefRequestHandler
    {
        private readonly CefWebBrowser _webBrowser;
        private readonly IProxyCredentialService _pcs;
        /// <summary>
        /// Holds the credential from the latest prompt until the next loading-state change; only
        /// one is kept, so a second prompt before then replaces it.
        /// </summary>
        private CredentialResult _attemptedCredential;

        public VelocityCefRequestHandler(CefWebBrowser webBrowser, IProxyCredentialService pcs)
        {
            _webBrowser = webBrowser;
            _pcs = pcs;
        }

        protected override CefReturnValue OnBeforeResourceLoad(CefBrowser browser, CefFrame frame, CefRequest request, CefRequestCallback callback)
        {
            // Images, scripts and stylesheets are not logged; every other resource type is logged
            // at verbose level.
            switch (request.ResourceType)
            {
                case CefResourceType.Image:
                case CefResourceType.Script:
                case CefResourceType.Stylesheet:
                break;
                default:
                    Log.Verbose("OnBeforeResourceLoad -  {@frame}, {@request}", frame, request);
                break;
            }
            
            return base.OnBeforeResourceLoad(browser, frame, request, callback);
        }
        
        protected override bool OnBeforeBrowse(CefBrowser browser, CefFrame frame, CefRequest request, bool isRedirect)
        {
            Log.Verbose("OnBeforeBrowse - {@frame}, {@request}, {@isRedirect}", frame, request, isRedirect);
            return base.OnBeforeBrowse(browser, frame, request, isRedirect);
        }

        protected override bool GetAuthCredentials(CefBrowser browser, CefFrame frame, bool isProxy, string host, int port, string realm, string scheme, CefAuthCallback callback)
        {
            if (!isProxy)
            {
                //only supporting proxy for now; returning false cancels the request
                return false;
            }

            // A stored credential is used straight away and is not sent for confirmation again.
            var credential = _pcs.Load(host);
            if (credential == null)
            {
                // The prompt shows the host and the realm; its result carries the credential and a
                // Cancelled flag.
                var credentialResult = _pcs.GetFromUser(host, realm); //Prompt for the credentials
                if (credentialResult.Cancelled)
                {
                    return false;
                }

                credential = credentialResult.Credential;
                _attemptedCredential = credentialResult;
                // Confirmation waits for the browser's next loading-state change, which happens
                // only after the proxy has had the chance to accept the credential.
                _webBrowser.LoadingStateChange += WebBrowserLoadingStateChange;
            }
            
            // Hands the user name and password to CEF; returning true says the request continues
            // with them.
            callback.Continue(credential.UserName, credential.Password);
            return true;
        }

        private void WebBrowserLoadingStateChange(object sender, LoadingStateChangeEventArgs e)
        {
            // Unsubscribes first so this runs once per prompt.
            _webBrowser.LoadingStateChange -= WebBrowserLoadingStateChange;
            if (_attemptedCredential != null)
            {
                //the credentials were accepted, so confirm them
                _pcs.ConfirmResult(_attemptedCredential);
            }

            // Cleared so a later loading-state change cannot confirm the same credential twice.
            _attemptedCredential = null;
        }
    }
}
