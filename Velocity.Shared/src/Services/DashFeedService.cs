using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json;
using PCLStorage;
using Velocity.Shared.Dash;
using Velocity.Shared.Models;

namespace Velocity.Shared.Services
{
    /// <summary>
    /// Reads the Dash docset catalogue shipped in the Resources folder and fetches each docset's
    /// feed ({host}/feeds/Name.xml) and archive from the Dash mirrors.
    /// </summary>
    public class DashFeedService : IFeedService
    {
        private const string CatalogueFileName = "DashFeeds.json";
        private const string FeedUrlPattern = "{0}/feeds/{1}";
        private const string VersionUrlPattern = "{0}/feeds/zzz/versions/{1}/{2}/{1}.tgz";

        private readonly IFolderService _folderService;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly KapeliHostService _kapeliHostService;

        public DashFeedService(IFolderService folderService, IHttpClientFactory httpClientFactory, KapeliHostService kapeliHostService)
        {
            _folderService = folderService;
            _httpClientFactory = httpClientFactory;
            _kapeliHostService = kapeliHostService;
        }

        /// <summary>
        /// A feed version "4.2.1/1" has the API version "4.2.1"; a version without '/' is all API
        /// version, and a blank one gives "".
        /// </summary>
        public static string GetApiVersion(string identifier, string version)
        {
            if (string.IsNullOrWhiteSpace(version))
                return "";
            int slash = version.IndexOf('/');
            return slash == -1 ? version : version.Substring(0, slash);
        }

        /// <summary>
        /// The docset revision after the '/', e.g. "1" for "4.2.1/1"; "" when there is none.
        /// </summary>
        public static string GetDocsetVersion(string version)
        {
            int slash = version?.IndexOf('/') ?? -1;
            return slash == -1 ? "" : version.Substring(slash + 1);
        }

        public async Task<DocsetFeedEntry[]> GetEntries()
        {
            var folder = _folderService.GetFolder(FolderId.Resources);
            var file = await folder.GetFileAsync(CatalogueFileName);
            return JsonConvert.DeserializeObject<DocsetFeedEntry[]>(await file.ReadAllTextAsync());
        }

        public Task<DashOnlineFeedInfo> GetOnlineFeedInfo(HttpClient httpClient, DocsetFeedEntry feedEntry)
        {
            return GetFeedInfo(httpClient, CancellationToken.None, feedEntry.Source, feedEntry.Hosts);
        }

        /// <summary>
        /// Tries the given hosts in order, or without them the mirrors in low-latency order; the
        /// first host that serves a readable feed wins.
        /// </summary>
        public async Task<DashOnlineFeedInfo> GetFeedInfo(HttpClient httpClient, CancellationToken ct, string feedFileName, string[] hosts)
        {
            var exceptions = new List<Exception>();
            foreach (var host in hosts ?? (await _kapeliHostService.GetHostsInLowLatencyOrder(httpClient)).ToArray())
            {
                try
                {
                    using (var response = await httpClient.GetAsync(string.Format(FeedUrlPattern, host, feedFileName), ct))
                    {
                        response.EnsureSuccessStatusCode();
                        var doc = XDocument.Parse(await response.Content.ReadAsStringAsync());
                        return new DashOnlineFeedInfo(Path.GetFileNameWithoutExtension(feedFileName), doc);
                    }
                }
                catch (Exception e) when (!ct.IsCancellationRequested)
                {
                    exceptions.Add(e);
                }
            }

            throw new AggregateException("Unable to obtain the feed " + feedFileName + ".", exceptions);
        }

        /// <summary>
        /// Feeds that cannot be fetched are left out of the result.
        /// </summary>
        public async Task<IEnumerable<DashOnlineFeedInfo>> GetOnlineFeedInfosAsync(IEnumerable<string> sources)
        {
            var entries = await GetEntries();
            using (var httpClient = _httpClientFactory.Create())
            {
                var feedInfos = await Task.WhenAll(sources.Select(async id =>
                {
                    var entry = entries.FirstOrDefault(e => Path.GetFileNameWithoutExtension(e.Source) == id);
                    try
                    {
                        return await GetFeedInfo(httpClient, CancellationToken.None, id + ".xml", entry?.Hosts);
                    }
                    catch (AggregateException)
                    {
                        return null;
                    }
                }));
                return feedInfos.Where(a => a != null).ToList();
            }
        }

        /// <summary>
        /// Returns the first successful response (headers only, the body is left to stream), else
        /// the last failed one.
        /// </summary>
        public async Task<HttpResponseMessage> GetDocset(HttpClient httpClient, List<Uri> urls)
        {
            HttpResponseMessage response = null;
            Exception error = null;
            foreach (var url in urls)
            {
                try
                {
                    response?.Dispose();
                    response = await httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
                    if (response.IsSuccessStatusCode)
                        return response;
                }
                catch (HttpRequestException e)
                {
                    response = null;
                    error = e;
                }
            }

            if (response != null)
                return response;
            throw error ?? new InvalidOperationException("The feed lists no download URL.");
        }

        /// <summary>
        /// An archived version lives beside each mirror's feeds, e.g.
        /// http://host/feeds/zzz/versions/NodeJS/4.2.1/NodeJS.tgz for .../feeds/NodeJS.tgz.
        /// </summary>
        public Task<HttpResponseMessage> GetDocsetVersion(HttpClient httpClient, List<Uri> urls, string version)
        {
            return GetDocset(httpClient, urls.Select(url => new Uri(string.Format(VersionUrlPattern,
                url.GetLeftPart(UriPartial.Authority), Path.GetFileNameWithoutExtension(url.AbsolutePath), version))).ToList());
        }
    }
}
