/*
 * An HttpClient handler that retries a request refused with 407 Proxy Authentication Required by
 * setting credentials on the default web proxy. The credentials come first from the system
 * defaults, then from ones the credential service has stored for the proxy host, and last from the
 * user, who is shown the realm from the Proxy-Authenticate header. A 407 can arrive as a response
 * or inside a WebException, and both go through SetProxyCredentialsAsync. A static lock and flag
 * let one request own the credential attempt while other requests resend without counting an
 * attempt. Once a retried request succeeds, user-entered credentials are confirmed to the service.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;
using System.Net;
using Nito.AsyncEx;
using System.Text.RegularExpressions;

namespace Velocity.Shared.ProxyCredentials
{
	public class CredentialResult
	{
		public NetworkCredential Credential { get; set; }

		public bool Cancelled { get; set; }

		public bool ShouldSave { get; set; }

		public string Target { get; set; }
	}

	public class ProxyAuthenticatingMessageHandler : DelegatingHandler
	{
		#region Static members
		
		/// <summary>
		/// Static, so every handler instance shares this lock and the flag below.
		/// </summary>
		private static readonly AsyncLock GetCredsLock = new AsyncLock ();
		/// <summary>
		/// True while some request has set credentials that are still being tried.
		/// </summary>
		private static bool _attemptingCredentials;
		#endregion
		private readonly IProxyCredentialService _pcs;

		private bool _triedDefaultCredentials;
		/// <summary>
		/// Holds only credentials the user entered, until a successful response confirms them.
		/// </summary>
		private CredentialResult _attemptedCredentials;

		public ProxyAuthenticatingMessageHandler (HttpMessageHandler innerHandler, IProxyCredentialService pcs)
			: base (innerHandler)
		{
			_pcs = pcs;
		}

		protected override async Task<HttpResponseMessage> SendAsync (HttpRequestMessage request, CancellationToken cancellationToken)
		{
			// Counts rounds in which this request set credentials. Four rounds are allowed; a
			// fifth 407 is returned or rethrown.
			var attempts = 0;
			var retry = false;
			while (true) {
				try {
					HttpResponseMessage response = await base.SendAsync (request, cancellationToken);
					// Mono's handler returns a 407 as a response instead of throwing: it takes the same turns.
					if (response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired) {
						if (attempts > 3) {
							_attemptingCredentials = false;
							return response;
						}
						// Passing the previous retry value lets a request that already owns the
						// attempt get past the flag check in SetProxyCredentialsAsync.
						retry = await SetProxyCredentialsAsync (request.RequestUri, response.Headers.ProxyAuthenticate.ToString (), cancellationToken, retry);
						if (retry)
							attempts++;
						response.Dispose ();
						continue;
					}
					// retry is true only when this request set the credentials, so only its
					// success confirms them.
					if (retry)
						await SaveCredentialsAsync ();
					return response;
				} catch (HttpRequestException ex) {
					// Only a 407 carried by an inner WebException is handled here; any other
					// failure is rethrown unchanged.
					var webException = ex.InnerException as WebException;
					if (webException == null)
						throw;
					var resp = webException.Response as HttpWebResponse;
					if (resp == null)
						throw;
					if (resp.StatusCode != HttpStatusCode.ProxyAuthenticationRequired)
						throw;
						
					// Rethrows after the fourth credential retry also fails; other requests may ask again.
					if (attempts > 3) {
						_attemptingCredentials = false;
						throw;
					}
					retry = await SetProxyCredentialsAsync (resp.ResponseUri, resp.Headers ["Proxy-Authenticate"], cancellationToken, retry);
					if (retry)
						attempts++;
				}
			}

		}

		/// <summary>
		/// Works under the shared lock and clears both pieces of state, so the next 407 starts
		/// over.
		/// </summary>
		private async Task SaveCredentialsAsync ()
		{
			using (await GetCredsLock.LockAsync()) {
				if (_attemptedCredentials != null)
					_pcs.ConfirmResult (_attemptedCredentials);
				_attemptedCredentials = null;
				_attemptingCredentials = false;
			}
		}

		private async Task<bool> SetProxyCredentialsAsync (Uri uri, string proxyAuthenticate, CancellationToken ct, bool attemptee)
		{
			using (await GetCredsLock.LockAsync()) {
			
				ct.ThrowIfCancellationRequested ();
				// Another request owns the attempt, so this one resends without changing the
				// credentials.
				if (!attemptee && _attemptingCredentials)
					return false;
				_attemptedCredentials = null;
				var proxy = WebRequest.DefaultWebProxy;
				// The proxy host serves as the key for stored credentials and is shown to the
				// user.
				var host = proxy.GetProxy (uri).Host;

				ICredentials cred;
				if (!_triedDefaultCredentials) {
					cred = CredentialCache.DefaultCredentials;
					_triedDefaultCredentials = true;
				} else {
					cred = _pcs.Load (host);
				}
				if (cred == null) {
					// For the header Basic realm="corp" this captures corp. If there is no match,
					// or the header is null, the realm is empty.
					var m = Regex.Match (proxyAuthenticate ?? "", ".* realm=\"(.*?)\"");
					var realm = m.Success ? m.Groups [1].Value : "";
					var result = _pcs.GetFromUser (host, realm);
					if (result.Cancelled) {
						_attemptingCredentials = false;
						// Clearing the flag before throwing lets later requests prompt again.
						throw new TaskCanceledException ();
					}
					cred = result.Credential;
					_attemptedCredentials = result;
				}
				// DefaultWebProxy is process-wide, so these credentials apply to every request
				// that uses it.
				proxy.Credentials = cred;
				// Credentials are set, so the request can be retried.
				_attemptingCredentials = true;
				return true;
			}
		}
	}
}
