/*
 * Loads a docset library from a JSON file in the user data folder, creating and saving a fresh one
 * if it is absent, then upgrades it to version 1. Loading starts in the constructor, and each
 * public method awaits it first. UpdateLibraryAsync applies edits to the shared library under
 * ChangeLock and rewrites the whole file.
 */
using System;
using System.Threading.Tasks;
using Nito.AsyncEx;
using PCLStorage;
using Newtonsoft.Json;
using Velocity.Shared.Models;

namespace Velocity.Shared.Services
{
	public class DocsetLibraryAccess : IDocsetLibraryAccess
	{
		private readonly IFolderService _folderService;
		private const string LibraryFileName = "DocsetLibrary.json";

		private readonly Task _initializeTask;
		private IFile _libraryFile;
		private DocsetLibrary _library;

		public DocsetLibraryAccess(IFolderService folderService)
		{
			_folderService = folderService;
			ChangeLock = new AsyncLock();
			// Started without awaiting, so a failure here surfaces only when a later method awaits
			// the stored task.
			_initializeTask = InitializeAsync();
		}
		
		private async Task InitializeAsync()
		{
			var folder = _folderService.GetFolder(FolderId.UserData);

			if (await folder.CheckExistsAsync(LibraryFileName) == ExistenceCheckResult.FileExists)
			{
				_libraryFile = await folder.GetFileAsync(LibraryFileName);
				var json = await _libraryFile.ReadAllTextAsync();
				// A file holding the JSON literal null deserializes to null, so an empty library
				// is used instead.
				_library = JsonConvert.DeserializeObject<DocsetLibrary>(json) ?? new DocsetLibrary();
			}
			else
			{
				_libraryFile = await folder.CreateFileAsync(LibraryFileName, CreationCollisionOption.OpenIfExists);
				_library = new DocsetLibrary();
				_library.InitializeNewLibrary();
				await InternalSaveAsync();
			}

			await UpdateVersion();
		}

		public async Task<DocsetLibrary> GetLibraryAsync()
		{
			await _initializeTask;
			return _library;
		}

		public AsyncLock ChangeLock { get; private set; }

		public async Task SaveAsync()
		{
			await _initializeTask;
			await InternalSaveAsync();
		}

		private async Task InternalSaveAsync()
		{
			var json = JsonConvert.SerializeObject(_library, Formatting.Indented);
			await _libraryFile.WriteAllTextAsync(json);
		}

		public async Task UpdateLibraryAsync(Action<DocsetLibrary> updater)
		{
			await _initializeTask;
			using (await ChangeLock.LockAsync())
			{
				updater(_library);
				await InternalSaveAsync();
			}
		}

		private async Task UpdateVersion()
		{
			// Any version other than 1, such as 0, goes through the 0-to-1 upgrade and is saved
			// immediately.
			if (_library.Version == 1)
				return;

			_library.UpdateFrom0To1();
			await InternalSaveAsync();
		}
	}
}
