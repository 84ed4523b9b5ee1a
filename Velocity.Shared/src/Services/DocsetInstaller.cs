/*
 * Installs a docset by extracting an archive into a folder, finding its start page and icon, and
 * either registering a library entry with the docsets manager or returning the results to the
 * caller. The public install methods decide the target folder, then call an extract routine. That
 * routine reserves the path in a shared in-use set, resolves conflicts with existing content
 * through CheckRootFolderAsync, extracts the archive, and releases the path. InstallAsync and
 * InstallUpdateAsync run inside the install throttle, while InstallAsync2 does not.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VM = Velocity.Shared.Models;
using PCLStorage;
using System.IO;
using System.Collections.Generic;

namespace Velocity.Shared.Services
{
    public class DocsetInstaller : IDocsetInstaller
    {
        readonly IFolderService _folderService;
        readonly IExtractService _extractService;
        readonly IFolder _docsetFolder;
        readonly IStartPageFinder _startPageFinder;
        readonly IDocsetIconFinder _iconFinder;
        readonly IDocsetsManager _docsetsManager;
        readonly IDocsetInstallerInteractions _interactions;
        readonly IInstallThrottle _installThrottle;

        /// <summary>
        /// Holds the install paths whose extraction is in progress. It is guarded by locking the
        /// set itself, so a second extraction into a path already held fails with
        /// TaskCanceledException instead of sharing the folder.
        /// </summary>
        readonly HashSet<String> _installPathsInUse = new HashSet<string> ();

        public DocsetInstaller (IFolderService folderService, IExtractService extractService,
                                IStartPageFinder startPageFinder, IDocsetIconFinder iconFinder, 
                                IDocsetsManager docsetsManager, IDocsetInstallerInteractions interactions,
                                IInstallThrottle installThrottle)
        {
            _folderService = folderService;
            _extractService = extractService;
            _startPageFinder = startPageFinder;
            _iconFinder = iconFinder;
            _docsetsManager = docsetsManager;
            _interactions = interactions;
            _installThrottle = installThrottle;

            // The default docset folder is resolved once here, and GetRootFolder results are
            // combined with it.
            _docsetFolder = _folderService.GetFolder(FolderId.DefaultDocset);
        }

        public async Task InstallAsync (
            string title, string pathName, VM.DocsetLibraryEntry dsle, IProgress<int> progress)
        {
            // The throttle handle is held until registration finishes, so extraction, the lookups
            // and AddDocsetAsync all count as one throttled install.
            using (await _installThrottle.WaitAsync (System.Threading.CancellationToken.None)) {
                string rootFolder = GetRootFolder (dsle);

                string installPath = await ExtractDocset (title, pathName, rootFolder, progress);

                // Both lookups start before either is awaited, so they can run concurrently over
                // the extracted folder.
                Task<string> startPageUrlTask = _startPageFinder.GetStartPageUrl (installPath);
                Task<string> docsetIconIdTask = _iconFinder.GetDocsetIconId (installPath, dsle.IconId);

                dsle.InstallPath = installPath;
                dsle.StartPage = await startPageUrlTask;
                dsle.IconId = await docsetIconIdTask;
                dsle.StorageVersion = 1;

                await _docsetsManager.AddDocsetAsync (dsle);
            }
        }

        /// <summary>
        /// Unlike InstallAsync, this uses the caller's installPath unchanged and does not take the
        /// throttle. It passes a null icon hint and returns the results without registering
        /// anything.
        /// </summary>
        public async Task<VM.DocsetInstallResult> InstallAsync2 (
            string title, string pathName, string installPath, IProgress<int> progress)
        {
            await ExtractDocset2 (title, pathName, installPath, progress);

            Task<string> startPageUrlTask = _startPageFinder.GetStartPageUrl (installPath);
            Task<string> docsetIconIdTask = _iconFinder.GetDocsetIconId (installPath, null);

            return new VM.DocsetInstallResult () {
                InstallPath = installPath,
                StartPageUrl = await startPageUrlTask,
                IconId = await docsetIconIdTask,
                StorageVersion = 1,
            };
        }

        /// <summary>
        /// Follows the same steps as InstallAsync, but registers the entry through
        /// AddDocsetForUpdateAsync.
        /// </summary>
        public async Task InstallUpdateAsync (string title, string pathName, VM.DocsetLibraryEntry entry, IProgress<int> progress)
        {
            using (await _installThrottle.WaitAsync (System.Threading.CancellationToken.None)) {
                string rootFolder = GetRootFolder (entry);

                string installPath = await ExtractDocset (title, pathName, rootFolder, progress);

                Task<string> startPageUrlTask = _startPageFinder.GetStartPageUrl (installPath);
                Task<string> docsetIconIdTask = _iconFinder.GetDocsetIconId (installPath, entry.IconId);
                
                entry.InstallPath = installPath;
                entry.StartPage = await startPageUrlTask;
                entry.IconId = await docsetIconIdTask;
                entry.StorageVersion = 1;

                await _docsetsManager.AddDocsetForUpdateAsync (entry);
            }
        }

        async Task<String> ExtractDocset (string title, string pathName,
                                           string rootFolder, IProgress<int> progress)
        {
            // Uri.LocalPath puts the combined path into local form, so the in-use set and the
            // Folder comparison in CheckRootFolderAsync see one spelling. A path that is not
            // absolute makes the Uri constructor throw.
            string installPath = NormalizePath(Path.Combine (_docsetFolder.Path, rootFolder));

            // Checking and adding happen under one lock, so two concurrent calls cannot both claim
            // the same path.
            lock (_installPathsInUse) {
                if (_installPathsInUse.Contains (installPath))
                    throw new System.Threading.Tasks.TaskCanceledException ();
                _installPathsInUse.Add (installPath);
            }

            // The try starts only after the path is claimed. A call rejected above therefore never
            // removes a path that another call owns.
            try {
                // CheckRootFolderAsync may already have removed a registered docset or deleted the
                // folder before it returns true.
                if (!await CheckRootFolderAsync (title, installPath))
                    throw new System.Threading.Tasks.TaskCanceledException ();

                // The folder is created relative to the default docset folder, and OpenIfExists
                // tolerates a folder that is still there.
                IFolder installFolder = await _docsetFolder.CreateFolderAsync (
                    rootFolder, CreationCollisionOption.OpenIfExists);

                IFile file = await _folderService.GetFileFromPathAsync (pathName);
                using (Stream fileStream = await file.OpenAsync (PCLStorage.FileAccess.Read)) {
                    await _extractService.ExtractAsync (fileStream, installFolder, progress);
                }

                return installPath;
            }
            finally {
                // Runs on success, failure and cancellation alike, so a failed install never
                // leaves its path blocked.
                lock (_installPathsInUse) {
                    _installPathsInUse.Remove (installPath);
                }
            }
        }
        
        async Task ExtractDocset2 (string title, string pathName,
                                   string installPath, IProgress<int> progress)
        {
            // installPath is not normalized here, so it collides with ExtractDocset's entries only
            // when the caller passes the same spelling.
            lock (_installPathsInUse) {
                if (_installPathsInUse.Contains (installPath))
                    throw new System.Threading.Tasks.TaskCanceledException ();
                _installPathsInUse.Add (installPath);
            }

            try {
                if (!await CheckRootFolderAsync (title, installPath))
                    throw new System.Threading.Tasks.TaskCanceledException ();
                
                IFolder installFolder = await _folderService.GetOrCreateFolderFromPathAsync (installPath);
                
                IFile file = await _folderService.GetFileFromPathAsync (pathName);
                using (Stream fileStream = await file.OpenAsync (PCLStorage.FileAccess.Read)) {
                    await _extractService.ExtractAsync (fileStream, installFolder, progress);
                }
            }
            finally {
                lock (_installPathsInUse) {
                    _installPathsInUse.Remove (installPath);
                }
            }
        }
        
        static string NormalizePath (string path)
        {
            var uri = new Uri(path);
            return uri.LocalPath;
        }
        
        // Returns false if the docset should not be installed.
        async Task<bool> CheckRootFolderAsync (string docsetTitle, string path)
        {
            // An empty folder needs no prompt.
            if (await _folderService.IsFolderEmptyAsync (path))
                return true;

            // Matches only a registered docset whose Folder string equals the path exactly.
            var existingDocset = _docsetsManager.AllDocsets.FirstOrDefault (a => a.Folder == path);
            if (existingDocset != null) {
                if (!_interactions.OnRootFolderExistingDocset (docsetTitle))
                    return false;
                await _docsetsManager.RemoveDocsetAsync (existingDocset.Key);
                return true;
            }

            // The folder has content but no docset owns it. If the user agrees, the whole folder
            // is deleted before extraction.
            if (!_interactions.OnRootFolderNotEmpty (docsetTitle, path))
                return false;
            await _folderService.DeleteFolderAsync (path);
            return true;
        }

        /// <summary>
        /// Builds a relative folder with hard-coded backslashes. For Source "Dash", core id "Foo"
        /// and API version "2", the result is "Dash\Foo_(v2).docset". A blank version gives
        /// "Dash\Foo.docset". "Import" never includes a version, and any other source throws
        /// InvalidOperationException.
        /// </summary>
        public static string GetRootFolder (VM.DocsetLibraryEntry entry)
        {
            string cid = entry.GetCoreId ();

            switch (entry.Source) {
                case "Dash":
                    string version = DashFeedService.GetApiVersion (cid, entry.Version);
                    if (!String.IsNullOrWhiteSpace (version))
                        return String.Format ("Dash\\{0}_(v{1}).docset", cid, version);
                    else
                        return String.Format ("Dash\\{0}.docset", cid);
                case "DashUserContrib":
                    string userContribVersion = DashFeedService.GetApiVersion (cid, entry.Version);
                    if (!String.IsNullOrWhiteSpace (userContribVersion))
                        return String.Format ("DashUserContrib\\{0}_(v{1}).docset", cid, userContribVersion);
                    else
                        return String.Format ("DashUserContrib\\{0}.docset", cid);
                case "Import":
                    return entry.Source + "\\" + cid + ".docset";
                default:
                    throw new InvalidOperationException ("Invalid docset entry source type.");
            }
        }
    }
}
