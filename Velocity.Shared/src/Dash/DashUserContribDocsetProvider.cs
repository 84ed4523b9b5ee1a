/*
 * Lists user-contributed docsets from a remote JSON index and downloads their archives, trying
 * each host from KapeliHostService in low-latency order until one succeeds.
 * GetAvailableDocsetFamilies stores each parsed UserContribDocsetMetadata as a family's
 * ProviderData. GetLatestVersion and GetAvailableVersions read that metadata back and produce
 * AvailableDocset records. GetDocset then builds the archive URL from the docset's
 * UserContribVersion. The private checks confirm an object was produced by this provider before
 * its ProviderData is cast, so input from other providers is rejected with
 * ArgumentOutOfRangeException.
 */
namespace Velocity.Shared.Dash
{
    using System;
    using System.Linq;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    using Velocity.Shared.Services;
    using Velocity.Shared.Models;

    public class DashUserContribDocsetProvider : IDocsetProvider
    {
        /// <summary>
        /// Index URL template, where {0} is a host from GetHostsInLowLatencyOrder.
        /// </summary>
        private const string UserContribIndexUrl = "{0}/feeds/zzz/user_contributed/build/index.json";
        /// <summary>
        /// Archive URL template: {0} is the host, {1} the docset identifier and {2} the archive
        /// path taken from UserContribVersion.
        /// </summary>
        private const string UrlPattern = "{0}/feeds/zzz/user_contributed/build/{1}/{2}";
        private readonly HttpClient _httpClient;
        private readonly KapeliHostService _kapeliHostService;
        /// <summary>
        /// Stamped on every family and docset this class creates; both CheckAndReturnProviderData
        /// overloads compare against it.
        /// </summary>
        internal const string ProviderId = "DashUserContrib";

        public DashUserContribDocsetProvider(HttpClient httpClient, KapeliHostService kapeliHostService)
        {
            _httpClient = httpClient;
            _kapeliHostService = kapeliHostService;
        }

        public string Identifier
        {
            get { return ProviderId; }
        }

        /// <summary>
        /// Returns the families from the first host whose index downloads and parses; a failure on
        /// one host is recorded and the next host is tried.
        /// </summary>
        public async Task<AvailableDocsetFamily[]> GetAvailableDocsetFamilies(CancellationToken ct)
        {
            var exceptions = new System.Collections.Generic.List<Exception>();

            foreach (var host in await this._kapeliHostService.GetHostsInLowLatencyOrder(this._httpClient))
            {
                try
                {
                    var indexUrl = string.Format(UserContribIndexUrl, host);
                    var docsetsJson = await this._httpClient.GetStringAsync(indexUrl);
                    var docsets = UserContrib.ParseFromJson(docsetsJson);

                    // A family counts as versioned only when its metadata lists at least one
                    // version, so an empty Versions array gives HasVersions false.
                    return docsets.Select(
                        m => new AvailableDocsetFamily
                        {
                            Provider = ProviderId,
                            Identifier = m.EntryKey,
                            HasVersions = m.Versions.Length != 0,
                            ProviderData = m
                        }).ToArray();
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                }
            }

            // Reached only when no host produced a result, with one inner exception for each host
            // that failed; an empty host list gives an empty set.
            throw new AggregateException("Unable to obtain the list of user contributed docsets.", exceptions);
        }

        public Task<AvailableDocset> GetLatestVersion(AvailableDocsetFamily docsetFamily, CancellationToken ct)
        {
            var metadata = this.CheckAndReturnProviderData(docsetFamily);

            // Title packs three values separated by semicolons, e.g. name "Foo", author link "L"
            // and author name "A" give "Foo;L;A". The result needs no awaited work, so it is
            // wrapped with Task.FromResult.
            var ad = new AvailableDocset
            {
                Provider = ProviderId,
                Identifier = docsetFamily.Identifier,
                Title = string.Join(";", new[] {metadata.Name, metadata.AuthorLink, metadata.AuthorName}),
                IsLatest = true,
                ApiVersion = DashFeedService.GetApiVersion(docsetFamily.Identifier, metadata.Version),
                DocsetVersion = DashFeedService.GetDocsetVersion(metadata.Version),
                ProviderData = new UserContribVersion
                {
                    ArchivePath = metadata.ArchivePath,
                    Version = metadata.Version
                }
            };

            return Task.FromResult(ad);
        }

        public Task<AvailableDocset[]> GetAvailableVersions(AvailableDocsetFamily docsetFamily, CancellationToken ct)
        {
            var metadata = this.CheckAndReturnProviderData(docsetFamily);

            // Maps each entry of the stored Versions array to a non-latest docset titled with the
            // family name alone; an empty array gives an empty result.
            return Task.FromResult(
                metadata.Versions.Select(
                    v =>
                    new AvailableDocset
                        {
                            Provider = ProviderId,
                            Identifier = docsetFamily.Identifier,
                            Title = metadata.Name,
                            IsLatest = false,
                            ApiVersion = DashFeedService.GetApiVersion(docsetFamily.Identifier, v.Version),
                            DocsetVersion = DashFeedService.GetDocsetVersion(v.Version),
                            ProviderData = v
                        }).ToArray());
        }

        public async Task<HttpResponseMessage> GetDocset(AvailableDocset docset, CancellationToken ct)
        {
            var providerData = CheckAndReturnProviderData(docset);

            // Stays null if the host list is empty, and in that case null is returned.
            HttpResponseMessage response = null;

            foreach (var host in await this._kapeliHostService.GetHostsInLowLatencyOrder(this._httpClient))
            {
                var url = string.Format(UrlPattern, host, docset.Identifier, providerData.ArchivePath);

                // Reads only the headers, so the body can be streamed by the caller. A response that
                // failed validation is released before the next host is tried.
                response?.Dispose();
                response = await this._httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
                // Validation is delegated to KapeliHostService, which is given the archive's name
                // without its extension.
                if (KapeliHostService.IsValidDocsetResponse(response, PathUtils.GetFileNameWithoutExtension(providerData.ArchivePath)))
                    return response;
            }

            // no luck; return the last (non-validated) attempt
            return response;
        }

        public Task<AvailableDocset> GetUpdateStatus(InstalledDocset docset, CancellationToken ct)
        {
            throw new NotImplementedException();
        }

        public IProviderUpdateScope GetUpdateScope()
        {
            return new DashUserContribUpdateScope(this);
        }

        /// <summary>
        /// Builds a relative folder under DashUserContrib and adds the API version only when it is
        /// not blank, e.g. identifier "Foo" with ApiVersion "2" gives
        /// DashUserContrib\Foo_(v2).docset, while a blank ApiVersion gives
        /// DashUserContrib\Foo.docset.
        /// </summary>
        public string GetDefaultFolder(AvailableDocset docset)
        {
            return String.IsNullOrWhiteSpace(docset.ApiVersion) ?
                @"DashUserContrib\" + docset.Identifier + ".docset" : 
                @"DashUserContrib\" + docset.Identifier + "_(v" + docset.ApiVersion + ").docset";
        }

        /// <summary>
        /// Uses the icon data stored in the family's metadata, so the family must carry this
        /// provider's UserContribDocsetMetadata.
        /// </summary>
        public DocsetIcon GetIcon(AvailableDocsetFamily docsetFamily)
        {
            var metadata = this.CheckAndReturnProviderData(docsetFamily);

            return new DocsetIcon(metadata.Icon, metadata.Icon2X);
        }

        /// <summary>
        /// The provider id is checked first, so a family from another provider is reported as such
        /// rather than as the wrong ProviderData type; a null ProviderData also fails the as cast.
        /// </summary>
        private UserContribDocsetMetadata CheckAndReturnProviderData(AvailableDocsetFamily docsetFamily)
        {
            if (docsetFamily.Provider != ProviderId)
                throw new ArgumentOutOfRangeException("docsetFamily", "Cannot use DashUserContrib provider with provider id of " + docsetFamily.Provider + ".");
            
            var metadata = docsetFamily.ProviderData as UserContribDocsetMetadata;
            if (metadata == null)
                throw new ArgumentOutOfRangeException("docsetFamily", "Provider data is not the right type.");
            return metadata;
        }

        /// <summary>
        /// Runs the same checks for a single docset; only a UserContribVersion passes, and
        /// GetLatestVersion always creates one.
        /// </summary>
        private UserContribVersion CheckAndReturnProviderData(AvailableDocset docset)
        {
            if (docset.Provider != ProviderId)
                throw new ArgumentOutOfRangeException("docset", "Cannot use DashUserContrib provider with provider id of " + docset.Provider + ".");
           
            var providerData = docset.ProviderData as UserContribVersion;
            if (providerData == null)
                throw new ArgumentOutOfRangeException("docset", "Provider data is not the right type.");
            return providerData;
        }
    }

    /// <summary>
    /// Per-version data read by GetDocset, whose ArchivePath forms the last URL segment and
    /// supplies the base name used for validation.
    /// </summary>
    public class UserContribVersion
    {
        public string Version { get; set; }
        public string ArchivePath { get; set; }
    }
}
