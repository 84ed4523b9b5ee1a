using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using PCLStorage;
using Velocity.Shared.Services;

namespace Velocity.Shared.WinDesktop.Services {
	public class FolderService : IFolderService {
		private readonly Dictionary<FolderId, IFolder> _folders = new Dictionary<FolderId, IFolder>();

		private Task _foldersCreated;

		public void AddFolder(FolderId folderId, string path) {
			_folders.Add(folderId, new FileSystemFolder(path, canDelete: true));
		}

		public Task CreateFoldersAsync() {
			return _foldersCreated = Task.Run(() => {
				foreach (var folder in _folders.Values) {
					Directory.CreateDirectory(folder.Path);
				}
			});
		}

		public IFolder GetFolder(FolderId folderId) {
			// Throws NullReferenceException if CreateFoldersAsync was never called.
			_foldersCreated.Wait();
			return _folders[folderId];
		}

		public Task<IFile> GetFileFromPathAsync(string path) {
			return FileSystem.Current.GetFileFromPathAsync(path);
		}

		public Task<IFolder> GetFolderFromPathAsync(string path) {
			return FileSystem.Current.GetFolderFromPathAsync(path);
		}

		public Task<IFolder> GetOrCreateFolderFromPathAsync(string path) {
			Directory.CreateDirectory(path);
			return GetFolderFromPathAsync(path);
		}

		public Task<bool> IsFolderEmptyAsync(string folder) {
			// A missing folder counts as empty.
			return Task.Run(() => Directory.Exists(folder)
				? !Directory.EnumerateFileSystemEntries(folder).Any()
				: true);
		}

		public Task DeleteFolderAsync(string path) {
			return Task.Run(async () => {
				if (Directory.Exists(path)) {
					Directory.Delete(path, recursive: true);
				}

				//sometimes windows will say the folder is gone when it isn't yet
				try {
					// Polls every 25 ms until the folder no longer exists, waiting up to 10
					// seconds before failing.
					await Observable.Interval(TimeSpan.FromMilliseconds(25)).Timeout(TimeSpan.FromSeconds(10)).
						Any(_ => !Directory.Exists(path));
				}
				catch (TimeoutException) {
					throw new InvalidOperationException($"Timeout waiting for {path} to be deleted.");
				}
			});
		}
	}
}
