/*
 * Creates an HttpClient, optionally configured by HttpClientOptions.
 */
using System.Net.Http;

namespace Velocity.Shared.Services
{
    public interface IHttpClientFactory
    {
        HttpClient Create();
        HttpClient Create(HttpClientOptions options);
    }
}
