/*
 * Carries per-client settings; HttpClientFactory copies AllowAutoRedirect into its
 * HttpClientHandler.
 */
namespace Velocity.Shared.Services
{
    public class HttpClientOptions
    {
        public bool AllowAutoRedirect { get; set; }
    }
}
