/*
 * On container start, reads a per-major-version latest.txt and, when it names a newer build,
 * downloads the installer with the user's consent, records its name in a flag file, then on
 * install consent copies the updater into the user update folder, asks the app to exit and
 * launches the updater with the installer name and app path. Each step asks
 * IUpdateInteractionService what to do; declining or cancelling ends the check. Network reads go
 * through OptionalRetryAsync with error callbacks to the interaction service, and a cancellation
 * anywhere ends the check quietly.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Autofac;
using PCLStorage;
using Velocity.Shared.Framework;
using Velocity.Shared.Services;
using Velocity.Shared.ViewModels;

namespace Velocity.Shared.WinDesktop.Services
{
	public class SoftwareUpdateService : IStartable
	{
		private readonly IFolderService _folderService;
		private readonly IUpdateInteractionService _updateInteractionService;

		private readonly IDownloadService _downloadService;
		private readonly IBackgroundActivityTracker _activityTracker;
		private readonly IApplicationLifetime _appLifetime;
		private IHttpClientFactory _httpClientFactory;
		private Version _rawAppVersion;

		internal IHttpClientFactory HttpClientFactory
		{
			get { return _httpClientFactory; }
			set { _httpClientFactory = value; }
		}

		internal Version RawAppVersion
		{
			// Falls back to the entry assembly's version when none has been set.
			get { return _rawAppVersion ?? System.Reflection.Assembly.GetEntryAssembly().GetName().Version; }
			set { _rawAppVersion = value; }
		}

		private const string UpdatesUrl = "https://downloads.example/updates/";
		private const string DownloadsUrl = "https://downloads.example/downloads/";
		private const string UpdaterFileName = "Velocity.Updater.exe";

		private readonly string _exePath;
		private readonly string _downloadsPath;
		private readonly string _updaterPathName;
		private readonly bool _testMode;

		public SoftwareUpdateService(IFolderService folderService, IUpdateInteractionService updateInteractionService, IHttpClientFactory httpClientFactory, IDownloadService downloadService, IBackgroundActivityTracker activityTracker, IApplicationLifetime appLifetime)
		{
			_folderService = folderService;
			_updateInteractionService = updateInteractionService;
			_downloadService = downloadService;
			_activityTracker = activityTracker;
			_appLifetime = appLifetime;
			_httpClientFactory = httpClientFactory;

			_exePath = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
			// The trailing separator lets later code append file names by plain concatenation.
			_downloadsPath = Path.Combine(folderService.GetFolder(FolderId.User).Path, @"Update\");
			_updaterPathName = Path.Combine(_downloadsPath, UpdaterFileName);
			// A file named UpdaterTestMode.txt in the update folder turns on test mode, which
			// reuses an installer already on disk instead of downloading it.
			_testMode = File.Exists(_downloadsPath + "UpdaterTestMode.txt");
		}

		public async void Start()
		{
			// Start returns at the first await; the check then continues on its own.
			await StartAsync();
		}

		public async Task StartAsync()
		{
			try
			{
				await InnerStartAsync();
			}
			catch(OperationCanceledException)
			{
				// nothing to do
			}
		}

		private async Task InnerStartAsync()
		{
			// Removes an updater copy left by an earlier update; failures are ignored.
			TryDeleteFile(_updaterPathName);

			// Retrieve update url 'latest update' response file for this app version

			var appVersion = RawAppVersion;
			_appVersion = new Version(appVersion.Major, appVersion.Minor, appVersion.Build);
			_versionUrl = UpdatesUrl + $"v{_appVersion.Major}/";

			using (var httpClient = _httpClientFactory.Create())
			{
				string[] updateFileLines = await Patterns.OptionalRetryAsync(
					async () =>
					{
						string text = await httpClient.GetStringAsync(_versionUrl + "latest.txt");
						return text.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
					},
					e => _updateInteractionService.OnCheckException(e));

				string installerFileName = updateFileLines[InstallerFilenameLine];
				// The installer name comes from the server and is joined to local paths and passed
				// to the updater, so anything but a bare file name ends the check.
				if(!IsPlainFileName(installerFileName))
					return;

				var latestVersion = new Version(updateFileLines[MostRecentMinorVersionLine]);

				// E.g. running 3.2.5 with 3.2.6 listed goes on; with 3.2.5 listed it stops.
				if(_appVersion >= latestVersion)
					return;

				var updateInfo = new UpdateInformation(_appVersion.ToString(), latestVersion.ToString(), updateFileLines[SupportUrlLine]);

				Directory.CreateDirectory(_downloadsPath);

				// True only when the flag file names this installer and the installer file exists.
				bool alreadyDownloaded = await CheckDownloadedAsync(installerFileName);

				if(!alreadyDownloaded)
				{
					switch(_updateInteractionService.OnDownloadNeeded(updateInfo))
					{
						case UpdateResponseType.Decline:
						case UpdateResponseType.Cancel:
							return;
						case UpdateResponseType.Accept:
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}

					await DownloadUpdate(httpClient, installerFileName);

					IFolder folder = await _folderService.GetFolderFromPathAsync(_downloadsPath);
					// The flag is written only after a finished download, so an interrupted one is
					// fetched again on the next check.
					IFile file = await folder.CreateFileAsync(DownloadedFlagFilename, CreationCollisionOption.ReplaceExisting);
					await file.WriteAllTextAsync(installerFileName);
				}

				var installResult = _updateInteractionService.OnInstallNeeded(updateInfo);

				switch(installResult)
				{
					case UpdateResponseType.Decline:
					case UpdateResponseType.Cancel:
						return;
					case UpdateResponseType.Accept:

						// The updater is copied before the exit request so it is in place when
						// launched.
						CopyUpdater();

						// The updater runs only if the app agreed to shut down; otherwise the
						// flagged installer is reused on the next check.
						bool appShutDown = await _appLifetime.Exit();
						if(appShutDown)
							ExecuteUpdater(installerFileName);
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		private async Task DownloadUpdate(HttpClient httpClient, string installerFileName)
		{
			// Relies on _downloadsPath ending in a separator.
			string installerPathName = _downloadsPath + installerFileName;

			if(_testMode && File.Exists(installerPathName))
				return;

			// Download update
			await Patterns.OptionalRetryAsync(
				async () =>
				{
					// Each retry opens its own activity, so progress starts over with the new
					// attempt.
					using(var activityScope = _activityTracker.BeginActivity("Downloading Update"))
					{
						BackgroundActivityViewModel activity = activityScope.Activity;

						IFolder folder = await _folderService.GetFolderFromPathAsync(_downloadsPath);

						await _downloadService.DownloadUrlToFile(
							httpClient,
							DownloadsUrl + installerFileName,
							folder, 
							installerFileName,
							p => { 
								activity.PercentComplete = p;
							});

					}
				},
				e => _updateInteractionService.OnDownloadException(e));
		}

		private static bool IsPlainFileName(string fileName)
		{
			// E.g. "setup.exe" passes, while "..", an empty name, "..\setup.exe" and
			// "C:\setup.exe" fail.
			if(string.IsNullOrWhiteSpace(fileName) || fileName == "." || fileName == "..")
				return false;

			if(fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
				return false;

			// Also requires the name to equal its own file-name part, so no directory part
			// remains.
			return fileName == Path.GetFileName(fileName);
		}

		private void TryDeleteFile(string pathName)
		{
			try
			{
				if(File.Exists(pathName))
					File.Delete(pathName);
			}
			catch
			{}
		}

		private async Task<bool> CheckDownloadedAsync(string installerFileName)
		{
			IFolder folder = await _folderService.GetFolderFromPathAsync(_downloadsPath);
			var check = await folder.CheckExistsAsync(DownloadedFlagFilename);

			if(check == ExistenceCheckResult.NotFound)
				return false;

			var file = await folder.GetFileAsync(DownloadedFlagFilename);
			string downloadedFile = await file.ReadAllTextAsync();

			// Names are compared case-insensitively; a matching flag counts only if the installer
			// file is there too.
			if(StringComparer.OrdinalIgnoreCase.Compare(installerFileName, downloadedFile) == 0)
				return (await folder.CheckExistsAsync(installerFileName)) == ExistenceCheckResult.FileExists;

			// A flag for another installer is stale: the flag is deleted, and its installer too
			// when the recorded name is a bare file name, which keeps the delete inside the update
			// folder.
			TryDeleteFile(file.Path);
			if(IsPlainFileName(downloadedFile))
				TryDeleteFile(Path.Combine(folder.Path, downloadedFile));
			return false;
		}

		private void CopyUpdater()
		{
			File.Copy(Path.Combine(_exePath, UpdaterFileName), _updaterPathName, true);
		}

		private void ExecuteUpdater(string installerFileName)
		{
			var p = new System.Diagnostics.ProcessStartInfo(_updaterPathName)
			{
				Arguments = string.Format("\"{0}\" \"{1}\"", installerFileName, System.Windows.Forms.Application.ExecutablePath)
			};

			System.Diagnostics.Process.Start(p);

			// Under Mono the quit posted by the lifetime's exit is lost when the check runs inside a nested
			// message loop (DoEvents in the main form's Shown handler), so the process is ended here.
			Environment.Exit(0);
		}
		
		private Version _appVersion;
		private string _versionUrl;

		/// <summary>
		/// Zero-based indexes into the lines of latest.txt after blank lines are removed.
		/// </summary>
		private const int MostRecentMinorVersionLine = 0;
		private const int MostRecentMajorVersionLine = 1;
		private const int SupportUrlLine = 2;
		private const int InstallerFilenameLine = 3;
		private const int MajorVersionUpdateUrlLine = 4;
		/// <summary>
		/// Flag file in the update folder holding the name of the last fully downloaded installer.
		/// </summary>
		private const string DownloadedFlagFilename = "downloaded.txt";
	}
}
