/*
 * Updates one docset through a persisted step machine: remove the old library entry, download the
 * archive, install it, then delete the download and re-add a library entry. UpdateDocset keeps one
 * activity per docset in a dictionary, so repeated requests share the running update. The
 * dictionary entry is dropped by the loop itself on success and by the continuation on failure.
 * Download and Install each hold a throttle slot and a background activity while they run, and
 * both report progress to the shared activity. The state persistor gets Create before the loop,
 * Save after each step and Delete at the end.
 */
using Autofac.Features.Indexed;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Nito.AsyncEx;
using System.IO;
using PCLStorage;
using Velocity.Shared.Models;
using Velocity.Shared.Framework.Reactive;

namespace Velocity.Shared.Services {
    public class DocsetUpdater : IDocsetUpdater {
        /// <summary>
        /// Providers are looked up by the docset's Provider string in both Download and Install.
        /// </summary>
        private readonly IIndex<string, IDocsetProvider> _docsetProviders;
        private readonly IDocsetUpdateStatePersistor _statePersistor;
        private readonly IFolderService _folderService;
        private readonly IDownloadService _downloadService;
        private readonly IDocsetInstaller _docsetInstaller;
        private readonly IDocsetsManager _docsetsManager;
        private readonly IDownloadThrottle _downloadThrottle;
        private readonly IInstallThrottle _installThrottle;
        private readonly IBackgroundActivityTracker _activityTracker;
        /// <summary>
        /// Updates in flight, keyed by docset, so a second request for the same docset finds the
        /// running activity instead of starting another loop.
        /// </summary>
        private readonly Dictionary<AvailableDocset, UpdatingDocsetActivity> _updatingDocsets = new Dictionary<AvailableDocset, UpdatingDocsetActivity>();

        public DocsetUpdater(
            IIndex<string, IDocsetProvider> docsetProviders,
            IDocsetUpdateStatePersistor statePersistor,
            IFolderService folderService,
            IDownloadService downloadService,
            IDocsetInstaller docsetInstaller,
            IDocsetsManager docsetsManager,
            IDownloadThrottle downloadThrottle,
            IInstallThrottle installThrottle,
            IBackgroundActivityTracker activityTracker) {

            _docsetProviders = docsetProviders;
            _statePersistor = statePersistor;
            _folderService = folderService;
            _downloadService = downloadService;
            _docsetInstaller = docsetInstaller;
            _docsetsManager = docsetsManager;
            _downloadThrottle = downloadThrottle;
            _installThrottle = installThrottle;
            _activityTracker = activityTracker;
        }

        /// <summary>
        /// Returns null when no update for this docset is in progress.
        /// </summary>
        public UpdatingDocsetActivity GetExistingActivity(AvailableDocset docset) {
            UpdatingDocsetActivity result;
            if (!_updatingDocsets.TryGetValue(docset, out result)) {
                return null;
            }

            return result;
        }
			
		/// <summary>
		/// For a docset already updating, this returns the existing activity and ignores the family
		/// and libraryKey passed in.
		/// </summary>
		public UpdatingDocsetActivity UpdateDocset(AvailableDocsetFamily docsetFamily, AvailableDocset docset, int libraryKey) {
            // Return any existing activities
            UpdatingDocsetActivity activity;
            if (_updatingDocsets.TryGetValue(docset, out activity)) {
                return activity;
            }

            // Create completion source
            var completionSrc = new TaskCompletionSource<object>();

            // Create new activity
            var task = completionSrc.Task;
            // The activity's task comes from completionSrc, which the continuation always
            // completes with null. Awaiting it therefore never surfaces the loop's exception, and
            // callers must read the activity's Status to tell success from failure.
            activity = new UpdatingDocsetActivity(task);
            _updatingDocsets.Add(docset, activity);

            // Create state
            var state = new DocsetUpdateState {
                DocsetFamily = docsetFamily,
                AvailableDocset = docset,
                LibraryKey = libraryKey
            };

            // Start loop. A failed update gives up its entry, so a later request starts afresh.
            UpdateActivityLoop(state, activity).ContinueWith(t => {
                // On success the loop has already removed the entry. A faulted or canceled loop
                // has not, so it is removed here.
                if (t.Status != TaskStatus.RanToCompletion)
                    _updatingDocsets.Remove(docset);
                completionSrc.TrySetResult(null);
            }, TaskContinuationOptions.ExecuteSynchronously);

            return activity;
		}

        /// <summary>
        /// Each pass runs the step for the current status and then advances it: Requested, then
        /// OldDocsetRemoved, then Downloaded, then Completed. A state already at Downloaded
        /// therefore resumes at Install. Any other status throws.
        /// </summary>
        public async Task UpdateActivityLoop(DocsetUpdateState state, UpdatingDocsetActivity activity) {
            // Save state
            _statePersistor.Create(state);

            while (state.Status != DocsetUpdateStatus.Completed) {
                switch (state.Status) {
                    case DocsetUpdateStatus.Requested:
                        await _docsetsManager.RemoveDocsetForUpdateAsync(state.LibraryKey);
                        state.Status = DocsetUpdateStatus.OldDocsetRemoved;
                        break;

                    case DocsetUpdateStatus.OldDocsetRemoved:
                        await Download(state, activity);
                        state.Status = DocsetUpdateStatus.Downloaded;
                        break;

                    case DocsetUpdateStatus.Downloaded:
                        await Install(state, activity);
                        state.Status = DocsetUpdateStatus.Completed;
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // Saving after every step makes the stored status name the last finished step. If
                // a step throws, the status is not advanced and this save is skipped.
                _statePersistor.Save(state);
            }

            // Delete download
            var downloadFile = await _folderService.GetFileFromPathAsync(state.DownloadPathName);
            await downloadFile.DeleteAsync();
            // This needs InstallResult, which Install sets before the status reaches Completed.
            await LegacyAttach(state);

            // The status is set to Complete before the persisted state is deleted and the
            // dictionary entry removed.
            activity.Status = UpdatingDocsetStatus.Complete;
            _statePersistor.Delete(state);
            _updatingDocsets.Remove(state.AvailableDocset);
        }

        /// <summary>
        /// Builds the library entry from the stored key, the docset's provider and identifier, and
        /// the install result.
        /// </summary>
        private Task LegacyAttach(DocsetUpdateState state) {
            // Legacy support
            var docset = state.AvailableDocset;
            var install = state.InstallResult;
            return _docsetsManager.AddDocsetForUpdateAsync(new DocsetLibraryEntry {
                Key = state.LibraryKey,
                Source = docset.Provider,
                Id = docset.Identifier,
                Version = docset.GetLegacyVersion(),
                InstallPath = install.InstallPath,
                StartPage = install.StartPageUrl,
                IconId = (install.IconId != "unknown") ? install.IconId : "DashOtherIcon:docset",
                StorageVersion = install.StorageVersion
            });
        }

        /// <summary>
        /// Waits for a download throttle slot, cancellable through the activity's token. The outer
        /// finally releases the slot even if the download throws.
        /// </summary>
        public async Task Download(DocsetUpdateState state, UpdatingDocsetActivity activity) {
            // Setup
            var docset = state.AvailableDocset;
            IDisposable token = null;
            try {
                // Begin activity
                token = await _downloadThrottle.WaitAsync(activity.CancellationToken);
                var tracker = _activityTracker.BeginActivity($"Downloading {CleanTitle(docset.Title)}");

                try {

                    // Find provider
                    var provider = _docsetProviders[docset.Provider];

                    // Choose install folder
                    var folder = _folderService.GetFolder(FolderId.DefaultDocset);

                    // Activity - Download
                    activity.Status = UpdatingDocsetStatus.Downloading;
                    activity.Progress = 0;
                    activity.Description = "Downloading " + docset.Title;

                    // Download it to rootfolder
                    var response = await provider.GetDocset(docset, activity.CancellationToken);
                    // The file name comes from the unescaped path of the request URI attached to
                    // the response, not from the docset's fields.
                    var filename = PathUtils.GetFileName(response.RequestMessage.RequestUri.GetComponents(UriComponents.Path, UriFormat.Unescaped));
                    // This is recorded on the state before the download finishes. The loop
                    // persists it only after Download returns.
                    state.DownloadPathName = Path.Combine(folder.Path, filename);
                    await _downloadService.DownloadResponseToFile(
                        response,
                        folder,
                        filename,
                        progress => activity.Progress = progress);
                } finally {
                    tracker?.Dispose();
                }
            } finally {
                token?.Dispose();
            }
        }

        /// <summary>
        /// Keeps the text before the first ';', so "Foo;Bar" gives "Foo". A title without ';' comes
        /// back whole.
        /// </summary>
        private string CleanTitle(string title) {
            var parts = title.Split(';');
            if (parts.Length == 0) {
                return title;
            }
            return parts[0];
        }

        /// <summary>
        /// Follows the same pattern as Download, but takes a slot from the install throttle
        /// instead.
        /// </summary>
        public async Task Install(DocsetUpdateState state, UpdatingDocsetActivity activity) {
            // Setup
            var docset = state.AvailableDocset;
            IDisposable token = null;
            try {
                // Begin activity
                token = await _installThrottle.WaitAsync(activity.CancellationToken);
                var tracker = _activityTracker.BeginActivity($"Installing {CleanTitle(docset.Title)}");

            try {
                
                    // Find provider
                    var provider = _docsetProviders[docset.Provider];

                    // Choose install folder
                    var folder = _folderService.GetFolder(FolderId.DefaultDocset);
                    // The install path is the default docset folder combined with the provider's
                    // folder name for this docset.
                    var installPath = Path.Combine(folder.Path, provider.GetDefaultFolder(docset));

                    // Activity - Install
                    activity.Status = UpdatingDocsetStatus.Installing;
                    activity.Progress = 0;
                    activity.Description = "Installing " + docset.Title;

                    // Installer progress values are forwarded to the activity's Progress.
                    var progress = new ObservableProgress<int>();
                    progress.Subscribe(p => activity.Progress = p);
                    var result = await _docsetInstaller.InstallAsync2(
                        docset.Title, state.DownloadPathName, installPath, progress);

                    // Custom Icon
                    if (result.IconId == "unknown") {
                        var installFolder = await _folderService.GetFolderFromPathAsync(installPath);
                        var icon = provider.GetIcon(state.DocsetFamily);
                        if (icon.Icon != null && icon.Icon.Length > 0) {
                            var iconPath = await CopyIconAsync(installFolder, icon.Icon, "icon.png");
                            result.IconId = "Local: " + iconPath;
                        }
                        await CopyIconAsync(installFolder, icon.Icon2x, "icon@2x.png");
                    }

                    // Stored for LegacyAttach. The loop saves the state right after this returns.
                    state.InstallResult = result;
                } finally {
                    tracker?.Dispose();
                }
            } finally {
                token?.Dispose();
            }
        }

        /// <summary>
        /// Writes the bytes to a file with the given name, replacing any existing file, and returns
        /// its path. A null or empty icon creates no file and returns null.
        /// </summary>
        private async Task<string> CopyIconAsync(IFolder installFolder, byte[] icon, string name) {
            if (icon != null && icon.Length > 0) {
                // Create destination
                var file = await installFolder.CreateFileAsync(name, CreationCollisionOption.ReplaceExisting);
                using (var stream = await file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite)) {
                    stream.Write(icon, 0, icon.Length);
                }

                return file.Path;
            }
            return null;
        }
    }
}
