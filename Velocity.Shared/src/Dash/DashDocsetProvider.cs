using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Velocity.Shared.Models;
using Velocity.Shared.Services;

namespace Velocity.Shared.Dash
{
    /// <summary>
    /// Dash docset provider from Kapeli.
    /// </summary>
    public class DashDocsetProvider : IDocsetProvider
    {
        private const string ProviderId = "Dash";

        private readonly HttpClient _httpClient;
        private readonly DashFeedService _feedService;

        /// <summary>
        /// Instantiate.
        /// </summary>
        /// <param name="httpClient">Http client.</param>
        /// <param name="feedService">Feed service.</param>
        public DashDocsetProvider(
            HttpClient httpClient,
            DashFeedService feedService
            )
        {
            _feedService = feedService;
            _httpClient = httpClient;
        }

        /// <summary>
        /// Provider identifier.
        /// </summary>
        public string Identifier { get { return ProviderId; } }

        /// <summary>
        /// Gets all available docsets.
        /// </summary>
        /// <param name="ct">Cancellation token.</param>
        /// <returns>Available docsets.</returns>
        public async Task<AvailableDocsetFamily[]> GetAvailableDocsetFamilies(CancellationToken ct)
        {
            // get all
            var feedEntries = await _feedService.GetEntries();
            // The identifier is the file name of feedEntry.Source without its extension, so
            // "NodeJS.xml" gives "NodeJS". Two entries with the same file name in different
            // folders end up with the same identifier.
            return feedEntries.Select(feedEntry => new AvailableDocsetFamily
            {
                Provider = ProviderId,
                Identifier = Path.GetFileNameWithoutExtension(feedEntry.Source),
                ProviderData = feedEntry,
                HasVersions = true,
                Internal = feedEntry.Internal
            }).ToArray();
        }

        /// <summary>
        /// Gets docset from a url.
        /// </summary>
        /// <param name="docset">Available docset.</param>
        /// <param name="ct">Cancellation token.</param>
        /// <returns>Http response.</returns>
        public Task<HttpResponseMessage> GetDocset(AvailableDocset docset, CancellationToken ct)
        {
            // Throws before any request if the docset did not come from this provider with feed
            // info attached.
            var xmlFeed = CheckAndReturnProviderData(docset);

            // IsLatest picks the download path. Only GetLatestVersion sets it, and then the
            // version-free URL is used. Otherwise the ApiVersion is sent along to pick the
            // archived build.
            if (!docset.IsLatest)
            {
                return _feedService.GetDocsetVersion(_httpClient, xmlFeed.Urls, docset.ApiVersion);
            }
            return _feedService.GetDocset(_httpClient, xmlFeed.Urls);
        }

        /// <summary>
        /// Gets an update scope.
        /// </summary>
        /// <returns>Provider update scope.</returns>
        public IProviderUpdateScope GetUpdateScope()
        {
            // The calling code must not depend on update scopes from this provider; the call
            // always throws.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the update status of a docset.
        /// </summary>
        /// <param name="docset">Installed docset.</param>
        /// <param name="ct">Cancellation token.</param>
        /// <returns>Update status.</returns>
        public Task<AvailableDocset> GetUpdateStatus(InstalledDocset docset, CancellationToken ct)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gets the latest version of a docset according to a docset family.
        /// </summary>
        /// <param name="docsetFamily">Docset family.</param>
        /// <param name="ct">Cancellation token.</param>
        /// <returns>Latest docset.</returns>
        public async Task<AvailableDocset> GetLatestVersion(AvailableDocsetFamily docsetFamily, CancellationToken ct)
        {
            var feedEntry = CheckAndReturnProviderData(docsetFamily);

            // Internal entries are not fetched from a per-family feed, so both version lookups
            // reject them before any request is made.
            if (feedEntry.Internal)
            {
                throw new Exception("Cannot get latest version for an internal entry.");
            }

            // The feed file name is the family identifier plus ".xml", and that identifier comes
            // from the source file name in GetAvailableDocsetFamilies. Renaming the identifier
            // breaks this lookup.
            var feedInfo = await _feedService.GetFeedInfo(_httpClient, ct, docsetFamily.Identifier + ".xml", feedEntry.Hosts);

            return new AvailableDocset
            {
                Provider = ProviderId,
                Identifier = docsetFamily.Identifier,
                IsLatest = true,
                ApiVersion = DashFeedService.GetApiVersion(docsetFamily.Identifier, feedInfo.Version),
                DocsetVersion = DashFeedService.GetDocsetVersion(feedInfo.Version),
                ProviderData = feedInfo
            };
        }

        /// <summary>
        /// Gets the available versions from a docset family.
        /// </summary>
        /// <param name="docsetFamily">Docset family.</param>
        /// <param name="ct">Cancellation token.</param>
        /// <returns>Available versions.</returns>
        public async Task<AvailableDocset[]> GetAvailableVersions(AvailableDocsetFamily docsetFamily, CancellationToken ct)
        {
            var feedEntry = CheckAndReturnProviderData(docsetFamily);

            if (feedEntry.Internal)
            {
                throw new Exception("Cannot get available versions for an internal entry.");
            }

            var feedInfo = await _feedService.GetFeedInfo(_httpClient, ct, docsetFamily.Identifier + ".xml", feedEntry.Hosts);

            // Every entry is marked IsLatest = false, even the one that matches the current feed
            // version. GetDocset therefore always takes the versioned download for docsets from
            // this list.
            return feedInfo.AllVersions
                .Select(v => new AvailableDocset
                {
                    Provider = ProviderId,
                    Identifier = docsetFamily.Identifier,
                    IsLatest = false,
                    ApiVersion = DashFeedService.GetApiVersion(docsetFamily.Identifier, v),
                    DocsetVersion = DashFeedService.GetDocsetVersion(v),
                    ProviderData = feedInfo
                })
                .ToArray();
        }

        /// <summary>
        /// Get default folder for a docset.
        /// </summary>
        /// <param name="docset">Docset.</param>
        /// <returns>Docset folder.</returns>
        public string GetDefaultFolder(AvailableDocset docset)
        {
            // A blank or whitespace ApiVersion gives a plain folder name. For identifier "NodeJS"
            // and ApiVersion "4.2" the result is Dash\NodeJS_(v4.2).docset; without a version it
            // is Dash\NodeJS.docset. The backslash is a literal, not a platform separator.
            return string.IsNullOrWhiteSpace(docset.ApiVersion)
                ? @"Dash\" + docset.Identifier + ".docset"
                : @"Dash\" + docset.Identifier + "_(v" + docset.ApiVersion + ").docset";
        }

        /// <summary>
        /// Gets a docset icon.
        /// </summary>
        /// <param name="docsetFamily">Docset family.</param>
        /// <returns>Docset icon.</returns>
        public DocsetIcon GetIcon(AvailableDocsetFamily docsetFamily)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Accepts only families built by GetAvailableDocsetFamilies, whose ProviderData is the
        /// DocsetFeedEntry. A mismatched provider id or a wrong or null data object throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private DocsetFeedEntry CheckAndReturnProviderData(AvailableDocsetFamily docsetFamily)
        {
            if (docsetFamily.Provider != ProviderId)
            {
                throw new ArgumentOutOfRangeException(nameof(docsetFamily), "Cannot use Dash provider with provider id of " + docsetFamily.Provider + ".");
            }
            // make sure provider data is correct type
            var feedEntry = docsetFamily.ProviderData as DocsetFeedEntry;
            if (feedEntry == null)
            {
                throw new ArgumentOutOfRangeException(nameof(docsetFamily), "Provider data is not the right type.");
            }
            return feedEntry;
        }

        /// <summary>
        /// Counterpart for a single version: the data must be the DashOnlineFeedInfo stored by
        /// GetLatestVersion or GetAvailableVersions, not the feed entry kept on the family. The
        /// provider id is checked first, so data from another provider fails on its id before its
        /// type.
        /// </summary>
        private DashOnlineFeedInfo CheckAndReturnProviderData(AvailableDocset docset)
        {
            if (docset.Provider != ProviderId)
            {
                throw new ArgumentOutOfRangeException(nameof(docset), "Cannot use Dash provider with provider id of " + docset.Provider + ".");
            }
            // make sure provider data is correct type
            var docsetItem = docset.ProviderData as DashOnlineFeedInfo;
            if (docsetItem == null)
            {
                throw new ArgumentOutOfRangeException(nameof(docset), "Provider data is not the right type.");
            }
            return docsetItem;
        }
    }
}
