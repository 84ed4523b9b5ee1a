using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using PCLStorage;
using Velocity.Shared.Framework.Reactive;
using Velocity.Shared.Models;
using Velocity.Shared.Services;

namespace Velocity.Shared.ViewModels
{
    public class AddDashDocsetsStaticViewModel
    {
        private readonly IFeedService _feedService;
        private readonly IFolderService _folderService;
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IDownloadService _downloadService;
        private readonly IBackgroundActivityTracker _activityTracker;
        private readonly IDocsetInstaller _docsetInstaller;
        private readonly IDocsetsManager _docsetsManager;
        private readonly IDownloadThrottle _downloadThrottle;
        private readonly IAddDocsetInteractionService _interactionService;
        private readonly Dictionary<string, DocsetViewModel> _activeViewModelsBySource = new Dictionary<string, DocsetViewModel>();

        public AddDashDocsetsStaticViewModel(IFeedService feedService, IFolderService folderService, IHttpClientFactory httpClientFactory, IDownloadService downloadService, IBackgroundActivityTracker activityTracker, IDocsetInstaller docsetInstaller, IDocsetsManager docsetsManager, IDownloadThrottle downloadThrottle, IAddDocsetInteractionService interactionService)
        {
            _feedService = feedService;
            _folderService = folderService;
            _httpClientFactory = httpClientFactory;
            _downloadService = downloadService;
            _activityTracker = activityTracker;
            _docsetInstaller = docsetInstaller;
            _docsetsManager = docsetsManager;
            _downloadThrottle = downloadThrottle;
            _interactionService = interactionService;
        }

        public bool KeepDownloads { get; set; }

        public async Task InitializeAsync()
        {
            await _docsetsManager.WaitForLoad();
        }

        public async Task CheckForUpdates(bool force)
        {
            await InitializeAsync();

            var nowUtc = DateTimeOffset.UtcNow;
            if (!force)
            {
                // TimeSpan.Days is the whole-day part, truncated toward zero, so any check under
                // 24 hours ago gives 0 and skips the check. A LastUpdateCheck in the future, less
                // than a day ahead, also gives 0; a day or more ahead gives a negative number and
                // the check runs.
                var lastCheckAgeDays = nowUtc.Subtract(_docsetsManager.LastUpdateCheck).Days;
                if (lastCheckAgeDays == 0)
                {
                    return;
                }
            }

            // Get latest feed info from the online online feed.
            // Note that,  as currently  implemented, this will cache the feed locally for later  use 
            // It is also possible the feed changed and we have never seen these docsets.
            // Harmless if that has happened since we will find no updates to make.
            var feedInfos = await _feedService.GetEntries();
            // Feed entries are keyed by their Source without extension, e.g. "NodeJS.xml" becomes
            // "NodeJS", so they match installed docset Ids. Two sources with the same base name
            // make ToDictionary throw.
            var feedEntriesById = feedInfos.ToDictionary(a => Path.GetFileNameWithoutExtension(a.Source));

            // Find all installed Dash docsets by index.
            var dashDocsets = _docsetsManager.AllDocsets.Where(a => a.Source == "Dash").ToList();

            // Get the full list of  online data feed files
            var feedInfosById = (await Task.Run(() => _feedService.GetOnlineFeedInfosAsync(dashDocsets.Select(a => a.Id)))).ToDictionary(a => a.Name);
            // Find  those docsets that have updates.
            var updates = dashDocsets.Where(a => feedInfosById.ContainsKey(a.Id) && a.Version != feedInfosById[a.Id].Version ).ToList();
            if (updates.Count == 0)
            {
                return;
            }

            // We are going to crete a task for each download.
            // To cancel, we need to cancel each task.
            // If any is canceled, we cancel all.
            // Progress will have already been tracked for any that already complete, but we do not track the successfull completion for any that faulted.
            // Those will have to start over.
            // Creating a local CancellationSource for this purpose for now.
            var cts = new CancellationTokenSource();
            var tasks = new List<Task>();
            foreach (var update in updates)
            {
                // Force creation of  VM.
                var dsvm = GetOrCreateDocsetVm(feedEntriesById[update.Id]);
                var task = DoUpdateAsync(update, dsvm, feedEntriesById, feedInfosById);
                // The continuation finishes normally when the update task was canceled. A faulted
                // update leaves the docset as the library now has it and passes its fault on, so
                // WhenAll below throws and the check time is not recorded.
                var completeTask = task.ContinueWith(t =>
                {
                    if (t.IsCanceled)
                    {
                        // Cancelling this source has no effect on the running updates, because its
                        // token is never passed to any of them.
                        cts.Cancel();
                    }
                    if (t.IsFaulted)
                    {
                        dsvm.State = _docsetsManager.GetLibraryKey("Dash", feedEntriesById[update.Id].Source) == 0 ? DocsetState.Available : DocsetState.Installed;
                        t.GetAwaiter().GetResult();
                    }
                }, TaskContinuationOptions.ExecuteSynchronously);
                tasks.Add(completeTask);
            }
            await Task.WhenAll(tasks);
            // Written only after every update task has finished, so an exception before this point
            // leaves the last check time as it was and the next non-forced call checks again.
            _docsetsManager.LastUpdateCheck = nowUtc;
        }

        private async Task DoUpdateAsync(Docset update, DocsetViewModel dsvm, Dictionary<string, DocsetFeedEntry> feedEntriesById, Dictionary<string, DashOnlineFeedInfo> feedInfosById)
        {
            // The per-view-model lock serializes this update with downloads and removals of the
            // same docset started from the UI.
            using (await dsvm.LockAsync())
            using (AppLog.ActionScope("AddDashDocsets", "Update", dsvm.Title))
            {
                await UpdateInnerAsync(update.Key, dsvm, feedEntriesById[update.Id], feedInfosById[update.Id]);
            }
        }

        public DocsetViewModel GetOrCreateDocsetVm(DocsetFeedEntry feedEntry)
        {
            // Check for an existing view model that is managing the download.
            DocsetViewModel dsvm;
            // At most one view model exists per feed source, so every operation on a docset locks
            // and updates the same instance.
            if (_activeViewModelsBySource.TryGetValue(feedEntry.Source, out dsvm))
            {
                return dsvm;
            }

            // A key of 0 means the docset is not in the library; any other key marks it installed.
            var key = _docsetsManager.GetLibraryKey("Dash", feedEntry.Source);

            // It's not, so we create one, either from local install or no.
            dsvm = new DocsetViewModel
            {
                Title = feedEntry.FriendlyName,
                ImageId = feedEntry.IconId,
                State = key == 0 ? DocsetState.Available : DocsetState.Installed,
            };
            _activeViewModelsBySource.Add(feedEntry.Source, dsvm);
            return dsvm;
        }

        /// <summary>
        /// This is async void, so an exception that gets out of the inner method is not observed by
        /// the caller and goes to the synchronization context.
        /// </summary>
        public async void DownloadAndInstallAsync(DocsetViewModel dsvm, DocsetFeedEntry feedEntry)
        {
            // Fire and forget. Errors handled here.
            using (await dsvm.LockAsync())
            using (AppLog.ActionScope("AddDashDocsets", "Download", dsvm.Title))
            {
                await DownloadAndInstallInnerAsync(dsvm, feedEntry);
            }
        }

        private async Task DownloadAndInstallInnerAsync(DocsetViewModel dsvm, DocsetFeedEntry feedEntry)
        {
            // Get the local data folder to save the download. Need to do this on the UI thread.
            var docsetFolder = _folderService.GetFolder(FolderId.DefaultDocset);

            // Go into in-progress state.
            dsvm.State = DocsetState.Downloading;

            // On a background thread...
            DashOnlineFeedInfo feedInfo;
            string fileName;
            try
            {
                // Redirects are not followed automatically by this client.
                using (var httpClient = _httpClientFactory.Create(new HttpClientOptions { AllowAutoRedirect = false }))
                {
                    // Get the online info for this docset.
                    feedInfo = await GetOnlineFeedInfo(httpClient, feedEntry);

                    // Download the docset to local storage by extracting out the info we need from Dash's metadata and saving the tgz as a file.
                    fileName = await DownloadAsync(httpClient, dsvm, feedInfo, docsetFolder);
                }
            }
            catch (OperationCanceledException)
            {
                // A canceled fetch or download leaves nothing installed, so the docset returns to
                // Available.
                dsvm.State = DocsetState.Available;
                return;
            }

            // Book keeping.
            var dsle = new DocsetLibraryEntry
            {
                Source = "Dash",
                Id = feedEntry.Source,
                IconId = "DashDocsetIcon:" + feedEntry.IconId,
                Version = feedInfo.Version,
            };

            // Install to library.
            // This has to happen on the UI thread because we have to use the API required by the DB lib.
            // Because of this, this step cannot be canceled.
            try
            {
                // The same OperationCanceledException handling as the download also covers a
                // cancel raised during install.
                await InstallAsync(dsvm, fileName, docsetFolder, dsle);
            }
            catch (OperationCanceledException)
            {
                dsvm.State = DocsetState.Available;
                return;
            }

            dsvm.State = DocsetState.Installed;

            // Delete zip file, completing the full works: url/feed -> pull -> extract -> load -> delete.
            // Get the file from my own folder, saves us a round trip to dash to get it an access it.
            // Do this after install because we are doing the install on the UI thread. Any errors that occur at this point can be ignored.
            if (!KeepDownloads)
            {
                try
                {
                    await (await docsetFolder.GetFileAsync(fileName)).DeleteAsync();
                }
                catch (Exception) { }
            }
        }

        private async Task UpdateInnerAsync(int key, DocsetViewModel dsvm, DocsetFeedEntry feedEntry, DashOnlineFeedInfo feedInfo)
        {
            // Get the local data folder to save the download. Need to do this on the UI thread.
            var docsetFolder = _folderService.GetFolder(FolderId.DefaultDocset);

            // Go into in-progress state.
            dsvm.State = DocsetState.Downloading;

            // On a background thread...
            string fileName;
            try
            {
                using (var httpClient = _httpClientFactory.Create(new HttpClientOptions { AllowAutoRedirect = false }))
                {
                    // Unlike a fresh install, no feed info is fetched here; the info gathered by
                    // CheckForUpdates supplies the version and URLs.
                    fileName = await DownloadAsync(httpClient, dsvm, feedInfo, docsetFolder);
                }
            }
            catch (OperationCanceledException)
            {
                // A canceled download leaves the old version untouched on disk, so the state goes
                // back to Installed, not Available.
                dsvm.State = DocsetState.Installed;
                return;
            }

            // Delete the old docset.
            // We do this after the download, because if that is canceled, we should not touch the disk.
            // If they cancel, we tidy up all of the mess they have left and act like nothing happened.
            await _docsetsManager.RemoveDocsetForUpdateAsync(key);

            // Book keeping.
            var dsle = new DocsetLibraryEntry
            {
                Key = key,
                Source = "Dash",
                Id = feedEntry.Source,
                IconId = "DashDocsetIcon:" + feedEntry.IconId,
                Version = feedInfo.Version,
            };

            // Install to library.
            // This has to happen on the UI thread because we have to use the API required by the DB lib.
            // Because of this, this step cannot be canceled.
            // Note that cancelling an update is more complex ; in case of cancellation with have to delete the new one.
            var canceled = false;
            try
            {
                await InstallUpdateAsync(dsvm, fileName, docsetFolder, dsle);
            }
            catch (OperationCanceledException)
            {
                canceled = true;
            }
            // Once the old docset is removed, a canceled install is cleaned up and the docset ends
            // as Available, not Installed.
            if (canceled)
            {
                // If canceled, we have to delete what we did install.
                // This should work, since we have not canceled yet. Any errors should possibly exit with a dialog at this point.
                // If we somehow can't do this, the RCD may eventually do this for us later.
                await _docsetsManager.RemoveDocsetAsync(dsle.Key);
                dsvm.State = DocsetState.Available;
                return;
            }

            // If we get here, we installed OK.
            dsvm.State = DocsetState.Installed;

            // Delete zip file, completing the full works: url/feed -> pull -> extract -> load -> delete.
            // Get the file from my own folder, saves us a round trip to dash to get it an access it.
            // Do this after install because we are doing the install on the UI thread. Any errors that occur at this point can be ignored.
            if (!KeepDownloads)
            {
                try
                {
                    await (await docsetFolder.GetFileAsync(fileName)).DeleteAsync();
                }
                catch (Exception) { }
            }
        }

        private async Task<DashOnlineFeedInfo> GetOnlineFeedInfo(HttpClient httpClient, DocsetFeedEntry feedEntry)
        {
            // A failure is passed to the interaction service, which lets the user choose whether
            // the fetch is tried again.
            return await Patterns.OptionalRetryAsync(() => _feedService.GetOnlineFeedInfo(httpClient, feedEntry),
                // any exception handled via UI.
                e => _interactionService.OnGetFeedInfoException(feedEntry.FriendlyName, e)
            );
        }

        private async Task<string> DownloadAsync(HttpClient httpClient, DocsetViewModel dsvm, DashOnlineFeedInfo feedInfo, IFolder docsetFolder)
        {
            return await Patterns.OptionalRetryAsync(async () =>
                {
                    // The throttle limits how many downloads run at once. The wait cannot be
                    // canceled, so a caller stays queued until a slot frees up.
                    using (await _downloadThrottle.WaitAsync(CancellationToken.None))
                    {
                        var response = await _feedService.GetDocset(httpClient, feedInfo.Urls);
                        // The local file is named after the final path segment of the request URI
                        // from the response, unescaped. For example, ".../feeds/NodeJS.tgz" gives
                        // "NodeJS.tgz". Docsets whose URLs end in the same name share and
                        // overwrite one file.
                        var downloadFileName = Path.GetFileName(response.RequestMessage.RequestUri.GetComponents(UriComponents.Path, UriFormat.Unescaped));
                        using (var activity = _activityTracker.BeginActivity($"Downloading {downloadFileName}"))
                        {
                            await _downloadService.DownloadResponseToFile(response, docsetFolder, downloadFileName, p =>
                            {
                                // This callback updates both the docset row and the background
                                // activity entry with the same percentage.
                                dsvm.DownloadProgress = p;
                                activity.Activity.PercentComplete = p;
                            });
                        }
                        return downloadFileName;
                    }
                },
                // Any exception handled via UI.
                e => _interactionService.OnDownloadException(dsvm.Title, e)
            );
        }

        private async Task InstallAsync(DocsetViewModel dsvm, string fileName, IFolder docsetFolder, DocsetLibraryEntry dsle)
        {
            // Decompress, move assets, create index.
            using (var activity = _activityTracker.BeginActivity($"Extracting {fileName}"))
            {
                var progress = new ObservableProgress<int>();
                // Progress is marshalled to the context that is current when this runs. When it is
                // called off the UI thread, Current can be null.
                progress.ObserveOn(SynchronizationContext.Current).Subscribe(p =>
                {
                    dsvm.DownloadProgress = p;
                    activity.Activity.PercentComplete = p;
                });
                await _docsetInstaller.InstallAsync(dsvm.Title, Path.Combine(docsetFolder.Path, fileName), dsle, progress);
            }
        }

        private async Task InstallUpdateAsync(DocsetViewModel dsvm, string fileName, IFolder docsetFolder, DocsetLibraryEntry dsle)
        {
            // Decompress, move assets, create index.
            using (var activity = _activityTracker.BeginActivity($"Extracting {fileName}"))
            {
                var progress = new ObservableProgress<int>();
                progress.ObserveOn(SynchronizationContext.Current).Subscribe(p =>
                {
                    dsvm.DownloadProgress = p;
                    activity.Activity.PercentComplete = p;
                });
                await _docsetInstaller.InstallUpdateAsync(dsvm.Title, Path.Combine(docsetFolder.Path, fileName), dsle, progress);
            }
        }

        // Fire and forget, handles errors with UI.
        public async void RemoveAsync(DocsetViewModel dsvm, DocsetFeedEntry feedEntry)
        {
            using (await dsvm.LockAsync())
            {
                // The key is read after taking the lock, so it reflects any install or update that
                // finished while this call was waiting.
                var key = _docsetsManager.GetLibraryKey("Dash", feedEntry.Source);

                // Catch the case wheret his instance un-initialized;
                if (key == 0)
                {
                    return;
                }

                using (AppLog.ActionScope("AddDashDocsets", "Remove", dsvm.Title))
                {
                    await _docsetsManager.RemoveDocsetAsync(key);
                    dsvm.State = DocsetState.Available;
                }
            }
        }
    }
}
