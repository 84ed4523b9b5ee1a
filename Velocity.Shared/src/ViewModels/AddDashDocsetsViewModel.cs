/*
 * Lists the downloadable docsets from the feed and routes download and remove requests to a shared
 * static view model. Initialize loads the static view model first, then fetches the feed entries
 * and builds one docset view model per entry, recording which feed entry each came from. Download
 * and Remove look up that entry by view model, so both expect Initialize to have completed.
 * Internal feed entries are never downloaded; they only produce explanatory alerts.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velocity.Shared.Models;
using Velocity.Shared.Services;

namespace Velocity.Shared.ViewModels
{
    public class AddDashDocsetsViewModel : IAddContentViewModel
    {
        private readonly IFeedService _feedService;
        private readonly IMessageBoxService _mbs;
        private readonly AddDashDocsetsStaticViewModel _staticVm;
        /// <summary>
        /// Completed once initialization has run, which both exposes an awaitable signal and keeps
        /// a later Initialize call from rebuilding the list.
        /// </summary>
        private readonly TaskCompletionSource<bool> _tcsInitialized = new TaskCompletionSource<bool>();
        /// <summary>
        /// Maps each listed view model back to its feed entry; filled during Initialize and read by
        /// Download, Remove and the redirect lookup.
        /// </summary>
        private readonly Dictionary<DocsetViewModel, DocsetFeedEntry> _feedEntryByViewModel = new Dictionary<DocsetViewModel, DocsetFeedEntry>();

        public AddDashDocsetsViewModel(IFeedService feedService, IMessageBoxService mbs, AddDashDocsetsStaticViewModel staticVm)
        {
            _feedService = feedService;
            _mbs = mbs;
            _staticVm = staticVm;
        }

        public async void Initialize()
        {
            if (!_tcsInitialized.Task.IsCompleted)
            {
                // The static view model must be ready before GetOrCreateDocsetVm can be called on
                // it below.
                await _staticVm.InitializeAsync();

                var docsetFeeds = await _feedService.GetEntries();

                // Sized to the feed length because each feed entry yields exactly one list item.
                this.Docsets = new List<DocsetViewModel>(docsetFeeds.Length);
                foreach (var docsetFeed in docsetFeeds)
                {
                    // The static view model decides whether an existing view model is reused for
                    // this feed entry.
                    var dsvm = _staticVm.GetOrCreateDocsetVm(docsetFeed);
                    _feedEntryByViewModel.Add(dsvm, docsetFeed);
                    this.Docsets.Add(dsvm);
                }

                _tcsInitialized.SetResult(true);
            }
        }

        public Task Initialized
        {
            get { return _tcsInitialized.Task; }
        }

        public List<DocsetViewModel> Docsets { get; private set; }

        public void Download(DocsetViewModel dsvm)
        {
            // The indexer throws if the view model did not come from this instance's Initialize.
            var docsetFeed = _feedEntryByViewModel[dsvm];

            if (docsetFeed.Internal)
            {
                HandleInternalDocset(docsetFeed);
                return;
            }

            _staticVm.DownloadAndInstallAsync(dsvm, docsetFeed);
        }

        private void HandleInternalDocset(DocsetFeedEntry docsetFeed)
        {
            if (!string.IsNullOrEmpty(docsetFeed.Redirect))
            {
                // Finds the listed entry whose Source equals the redirect name; First throws if
                // none matches.
                var redirect = _feedEntryByViewModel.Values.First(e => e.Source == docsetFeed.Redirect);
                _mbs.ShowAlert(
                    $"There is no {docsetFeed.FriendlyName} docset. {docsetFeed.FriendlyName} documentation can be found in the " +
                    $"{redirect.FriendlyName} docset.\nPlease install the {redirect.FriendlyName} docset instead.", "Download Docsets");
            }

            // Runs whether or not a redirect alert was shown, so an internal entry can produce two
            // alerts.
            switch (docsetFeed.Source)
            {
                case "iOS":
                case "Mac_OS_X":
                case "Swift":
                    _mbs.ShowAlert("The iOS and OS X docsets must be installed in XCode on your Mac.\n\n" +
                                   "To import them into Velocity:\n" +
                                   "1.  Package them for export at the terminal using 'tar -zcf name.tgz name'.\n" +
                                   "2.  Copy the .tgz file where it can be accessed from Windows.\n" +
                                   "3.  Use the Import command to select and import the docset.\n", "Download Docsets");
                    break;
            }
        }

        public void Remove(DocsetViewModel dsvm)
        {
            var docsetFeed = _feedEntryByViewModel[dsvm];
            _staticVm.RemoveAsync(dsvm, docsetFeed);
        }
    }
}
