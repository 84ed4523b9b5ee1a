/*
 * Loads proxy credentials for a target, prompts the user for them with a realm, and confirms the
 * outcome.
 */
using System.Net;

namespace Velocity.Shared.ProxyCredentials
{
    public interface IProxyCredentialService
    {
        NetworkCredential Load(string target);
        CredentialResult GetFromUser(string target, string realm);
        void ConfirmResult(CredentialResult result);
    }
}
