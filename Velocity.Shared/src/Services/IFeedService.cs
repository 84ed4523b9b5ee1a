/*
 * Reads docset feed entries and fetches online feed info, either for one entry or for many
 * sources. It also downloads a docset from a list of candidate URIs, optionally at a given
 * version.
 */
namespace Velocity.Shared.Services
{
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Velocity.Shared.Models;

    public interface IFeedService
    {
        Task<DocsetFeedEntry[]> GetEntries();
        Task<DashOnlineFeedInfo> GetOnlineFeedInfo(HttpClient httpClient,DocsetFeedEntry feedEntry);
        Task<HttpResponseMessage> GetDocset(HttpClient httpClient,List<Uri> urls);
        Task<HttpResponseMessage> GetDocsetVersion(HttpClient httpClient,List<Uri> urls, string version);
        Task<IEnumerable<DashOnlineFeedInfo>> GetOnlineFeedInfosAsync(IEnumerable<string> sources);
    }
}
