using System;
using System.Net;
using System.Net.Http;
using Velocity.Shared.ProxyCredentials;

namespace Velocity.Shared.Services
{
    /// <summary>
    /// Creates <see cref="HttpClient"/> instances which authenticate against proxies.
    /// </summary>
    public class HttpClientFactory : IHttpClientFactory
    {
        private readonly IProxyCredentialService _pcs;

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpClientFactory"/> class.
        /// </summary>
        /// <param name="pcs">The proxy credential service.</param>
        public HttpClientFactory(IProxyCredentialService pcs)
        {
            _pcs = pcs;
        }

        /// <summary>
        /// <see cref="IHttpClientFactory.Create()" />
        /// </summary>
        public HttpClient Create ()
        {
            // Every request passes through the proxy-authenticating handler, which wraps a plain
            // HttpClientHandler.
            return new HttpClient(new ProxyAuthenticatingMessageHandler(new HttpClientHandler() { Proxy = new DefaultProxy() }, _pcs));
        }

        /// <summary>
        /// <see cref="IHttpClientFactory.Create(HttpClientOptions)" />
        /// </summary>
        public HttpClient Create (HttpClientOptions options)
        {
            // Only AllowAutoRedirect is copied from options; all other handler settings keep their
            // defaults.
            return new HttpClient (new ProxyAuthenticatingMessageHandler (new HttpClientHandler ()
            {
                AllowAutoRedirect = options.AllowAutoRedirect,
                Proxy = new DefaultProxy(),
            }, _pcs));
        }

        /// <summary>
        /// <see cref="WebRequest.DefaultWebProxy"/>, with the credentials it holds at each request: the proxy
        /// whose credentials <see cref="ProxyAuthenticatingMessageHandler"/> sets. (Mono's HttpClientHandler
        /// otherwise takes its proxy from http_proxy alone, and reads the proxy's credentials once.)
        /// </summary>
        private class DefaultProxy : IWebProxy, ICredentials
        {
            public ICredentials Credentials
            {
                get { return this; }
                set { WebRequest.DefaultWebProxy.Credentials = value; }
            }

            public Uri GetProxy(Uri destination) => WebRequest.DefaultWebProxy.GetProxy(destination);

            public bool IsBypassed(Uri host) => WebRequest.DefaultWebProxy.IsBypassed(host);

            public NetworkCredential GetCredential(Uri uri, string authType) => WebRequest.DefaultWebProxy.Credentials?.GetCredential(uri, authType);
        }
    }
}
