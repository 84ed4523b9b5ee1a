/*
 * Runs each docset install as a background activity that first downloads the archive and then
 * unpacks it, each step gated by its own throttle. InstallDocset registers one activity per docset
 * in a locked dictionary and starts InstallActivityLoop. The loop moves a persisted state record
 * from Requested through Downloaded to Completed, saving it after each step. Download records the
 * archive path on that state, Install reads it and stores the install result, and LegacyAttach
 * turns that result into a library entry once the archive is deleted.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Autofac.Features.Indexed;
using Nito.AsyncEx;
using PCLStorage;
using Velocity.Shared.Framework.Reactive;
using Velocity.Shared.Models;

namespace Velocity.Shared.Services
{
	public class DocsetInstaller2 : IDocsetInstaller2
	{
		private readonly IIndex<string, IDocsetProvider> _docsetProviders;
		private readonly IDocsetInstallStatePersistor _statePersistor;
		private readonly IFolderService _folderService;
		private readonly IDownloadService _downloadService;
		private readonly IDocsetInstaller _docsetInstaller;
		private readonly IDocsetsManager _docsetsManager;
		private readonly IDownloadThrottle _downloadThrottle;
		private readonly IInstallThrottle _installThrottle;
		private readonly IBackgroundActivityTracker _activityTracker;
		/// <summary>
		/// Holds the activity of each docset whose install is running. The loop removes the entry
		/// at its end on success, and the InstallDocset continuation removes it on failure.
		/// </summary>
		private readonly System.Collections.Generic.Dictionary<AvailableDocset, InstallingDocsetActivity> _installingDocsets;

		public DocsetInstaller2(IIndex<string, IDocsetProvider> docsetProviders, IDocsetInstallStatePersistor statePersistor, IFolderService folderService, IDownloadService downloadService, IDocsetInstaller docsetInstaller, IDocsetsManager docsetsManager, IDownloadThrottle downloadThrottle, IInstallThrottle installThrottle, IBackgroundActivityTracker activityTracker)
		{
			_installingDocsets = new System.Collections.Generic.Dictionary<AvailableDocset, InstallingDocsetActivity>();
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

		public InstallingDocsetActivity GetExistingActivity(AvailableDocset docset)
		{
			InstallingDocsetActivity existingActivity;
			// Returns null once the install has ended, because the entry is removed then.
			lock (_installingDocsets)
				return _installingDocsets.TryGetValue(docset, out existingActivity) ? existingActivity : null;
		}

		public InstallingDocsetActivity InstallDocset(AvailableDocsetFamily docsetFamily, AvailableDocset docset)
		{
			InstallingDocsetActivity existingActivity;
			// The activity's task is completed only by the continuation below, so the activity can
			// be registered under the lock before the loop starts.
			var tcs = new TaskCompletionSource<object>();
			var activity = new InstallingDocsetActivity(tcs.Task);
			// The loop ends on a pool thread, so the entries are read and changed under a lock.
			lock (_installingDocsets) {
				// A second request for the same docset gets the running activity rather than
				// starting another install.
				if (_installingDocsets.TryGetValue(docset, out existingActivity)) {
					return existingActivity;
				}

				_installingDocsets.Add(docset, activity);
			}

			var installationState = new DocsetInstallState {
				DocsetFamily = docsetFamily,
				AvailableDocset = docset,
			};

			var task = this.InstallActivityLoop(installationState, activity);
			// The activity task completes whether the loop succeeds or faults, so waiters are
			// never left hanging. A failed install gives up its entry and shows as cancelled, so
			// the docset can be installed again.
			task.ContinueWith(t => {
				if (t.Status != TaskStatus.RanToCompletion) {
					lock (_installingDocsets)
						_installingDocsets.Remove(docset);
					activity.Status = InstallingDocsetStatus.Cancelled;
				}
				tcs.TrySetResult(null);
			});

			return activity;
		}

		/// <summary>
		/// Download runs for Requested and Install runs for Downloaded. The new state starts at the
		/// enum's default Status, and any status other than those two throws, which faults the
		/// returned task.
		/// </summary>
		public async Task InstallActivityLoop(DocsetInstallState state, InstallingDocsetActivity activity)
		{
			// Created before the first step so the record exists for the Save calls below and the
			// final Delete.
			_statePersistor.Create(state);

			while (state.Status != DocsetInstallStatus.Completed) {
				switch (state.Status) {
				case DocsetInstallStatus.Requested:
					await Download(state, activity).ConfigureAwait(false);
					state.Status = DocsetInstallStatus.Downloaded;
					break;
				case DocsetInstallStatus.Downloaded:
					await Install(state, activity).ConfigureAwait(false);
					state.Status = DocsetInstallStatus.Completed;
					break;
				default:
					throw new ArgumentOutOfRangeException();
				}
				_statePersistor.Save(state);
			}

			// Runs only after Install, because Install unpacks the archive at DownloadPathName.
			var file = await _folderService.GetFileFromPathAsync(state.DownloadPathName).ConfigureAwait(false);
			await file.DeleteAsync().ConfigureAwait(false);

			await this.LegacyAttach(state).ConfigureAwait(false);


			// Only a successful loop reaches this cleanup; a fault skips it and is handled by the
			// InstallDocset continuation.
			activity.Status = InstallingDocsetStatus.Complete;
			_statePersistor.Delete(state);
			lock (_installingDocsets)
				_installingDocsets.Remove(state.AvailableDocset);
		}

		/// <summary>
		/// Builds the library entry from the result that Install stored. An IconId still "unknown"
		/// means no provider icon was copied, so the generic icon id is used instead.
		/// </summary>
		Task LegacyAttach(DocsetInstallState state)
		{
			var docset = state.AvailableDocset;
			var result = state.InstallResult;

			return _docsetsManager.AddDocsetAsync(new DocsetLibraryEntry {
				Source = docset.Provider,
				Id = docset.Identifier,
				Version = docset.GetLegacyVersion(),
				InstallPath = result.InstallPath,
				StartPage = result.StartPageUrl,
				IconId = result.IconId != "unknown" ? result.IconId : "DashOtherIcon:docset",
				StorageVersion = result.StorageVersion,
			});
		}

		/// <summary>
		/// Keeps the text before the first semicolon for activity names: "Name;extra" gives "Name",
		/// and a title without a semicolon comes back whole.
		/// </summary>
		string CleanTitle(string title)
		{
			var splitApart = title.Split(new[] { ';' });
			if (splitApart.Length == 0)
			{
				return title;
			}
			return splitApart[0];
		}

		public async Task Download(DocsetInstallState state, InstallingDocsetActivity activity)
		{
			// The using holds the throttle slot for the whole request and file write, and the wait
			// can be cancelled through the activity's token.
			using (await _downloadThrottle.WaitAsync(activity.CancellationToken).ConfigureAwait(false))
			{
				var docset = state.AvailableDocset;
				using (_activityTracker.BeginActivity(string.Format("Downloading {0}", CleanTitle(docset.Title))))
				{
					var provider = _docsetProviders[docset.Provider];
					var docsetsFolder = _folderService.GetFolder(FolderId.DefaultDocset);

					activity.Status = InstallingDocsetStatus.Downloading;
					activity.Progress = 0;
					activity.Description = "Downloading " + docset.Title;

					var response = await provider.GetDocset(docset, activity.CancellationToken).ConfigureAwait(false);
					// The file name comes from the escaped path and query of the request URI that
					// the response carries, not from the docset title.
					var docsetFileName = PathUtils.GetFileName(response.RequestMessage.RequestUri.GetComponents(UriComponents.PathAndQuery, UriFormat.UriEscaped));

					// Set before the download so the loop saves it with the Downloaded status, and
					// so Install and the final delete can read it.
					state.DownloadPathName = Path.Combine(docsetsFolder.Path, docsetFileName);
					await _downloadService.DownloadResponseToFile(response, docsetsFolder, docsetFileName, p => activity.Progress = p);
				}
			}
		}

		public async Task Install(DocsetInstallState state, InstallingDocsetActivity activity)
		{
			using (await _installThrottle.WaitAsync(activity.CancellationToken).ConfigureAwait(false))
			{
				var docset = state.AvailableDocset;
				using (_activityTracker.BeginActivity(string.Format("Installing {0}", CleanTitle(docset.Title))))
				{
					var provider = _docsetProviders[docset.Provider];
					var docsetsFolder = _folderService.GetFolder(FolderId.DefaultDocset);
					var installPath = Path.Combine(docsetsFolder.Path, provider.GetDefaultFolder(docset));

					activity.Status = InstallingDocsetStatus.Installing;
					activity.Progress = 0;
					activity.Description = "Installing " + docset.Title;

					var obsProgress = new ObservableProgress<int>();
					obsProgress.Subscribe(p => activity.Progress = p);

					var result = await _docsetInstaller.InstallAsync2(docset.Title, state.DownloadPathName, installPath, obsProgress).ConfigureAwait(false);

					state.InstallResult = result;


					// When the installer found no icon, the provider's icons for the family are
					// written into the install folder. Only a non-empty 1x icon changes IconId, to
					// "Local: " plus the file path, which LegacyAttach then keeps.
					if (result.IconId == "unknown")
					{
						// Copy icons to docset directory
						var installFolder = await _folderService.GetFolderFromPathAsync(installPath).ConfigureAwait(false);
						var icon = provider.GetIcon(state.DocsetFamily);

						if (icon.Icon != null && icon.Icon.Length > 0)
						{
							var newIconPath = await CopyIconAsync(installFolder, icon.Icon, "icon.png").ConfigureAwait(false);
							state.InstallResult.IconId = "Local: " + newIconPath;
						}

						// The 2x icon is attempted even when the 1x icon is missing; CopyIconAsync
						// skips it when it is empty.
						await CopyIconAsync(installFolder, icon.Icon2x, "icon@2x.png").ConfigureAwait(false);
					}
				}
			}
		}

		/// <summary>
		/// Writes the bytes to a file of that name, replacing any existing file, and returns its
		/// path. It returns null without touching the folder when the icon is null or empty.
		/// </summary>
		async Task<string> CopyIconAsync(IFolder installFolder, byte[] icon, string name)
		{
			if (icon == null || icon.Length == 0)
			{
				return null;
			}

			// Save icon to same location as documents
			var iconFile = await installFolder.CreateFileAsync(name, CreationCollisionOption.ReplaceExisting);
			using (var stream = await iconFile.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
			{
				stream.Write(icon, 0, icon.Length);
			}
			return iconFile.Path;
		}
	}
}
