/*
 * Loads user settings from a JSON file once in Start, then signals a ready event that gates all
 * other access. The Settings getter blocks the calling thread until that signal, while
 * UpdateSettings waits for it asynchronously. Updates then run one at a time, each applying its
 * change to the shared Settings instance and writing the whole object back to the same file.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Nito.AsyncEx;
using PCLStorage;
using Velocity.Shared.Models;

namespace Velocity.Shared.Services
{
    public class SettingsService : ISettingsService, ISettingsSource, Autofac.IStartable
    {
        private const string SettingsFileName = "Settings.json";

        private readonly IFolderService _folderService;
        private Settings _settings;
        private readonly AsyncLock _initializationLock = new AsyncLock();
        private readonly AsyncLock _updateLock = new AsyncLock();
        private readonly AsyncManualResetEvent _readyEvent = new AsyncManualResetEvent();

        public SettingsService(IFolderService folderService)
        {
            _folderService = folderService;
        }

        public IReadOnlySettings Settings
        {
            get
            {
                // Blocks synchronously until Start has finished loading; it returns the live
                // instance that UpdateSettings mutates.
                _readyEvent.Wait();
                return _settings;
            }
        }

        public async void Start()
        {
            using (await _initializationLock.LockAsync())
            {
                // A repeated Start call returns here without reloading.
                if (_settings != null)
                    return;

                var userDataFolder = _folderService.GetFolder(FolderId.UserData);
                try
                {
                    if (await userDataFolder.CheckExistsAsync(SettingsFileName).ConfigureAwait(false) == ExistenceCheckResult.FileExists)
                    {
                        string json = await (await userDataFolder.GetFileAsync(SettingsFileName).ConfigureAwait(false)).ReadAllTextAsync().ConfigureAwait(false);
                        // JSON that deserializes to null also yields defaults.
                        _settings = JsonConvert.DeserializeObject<Settings>(json) ?? new Settings();
                    }
                    else
                    {
                        _settings = new Settings();
                    }
                }
                catch (Exception)
                {
                    // A file that cannot be read or parsed falls back to defaults as well.
                    _settings = new Settings();
                }
            }
            // Set after the lock is released, and also reached by a repeated call that returned
            // early, so waiters are released either way.
            _readyEvent.Set();
        }

        public async Task UpdateSettings(Action<Settings> updateAction)
        {
            // Waits for Start's load, then serializes updates so each change and its save complete
            // before the next change runs.
            await _readyEvent.WaitAsync();
            using (await _updateLock.LockAsync())
            {
                updateAction(_settings);
                await SaveAsync();
            }
        }

        private async Task SaveAsync()
        {
            string json = JsonConvert.SerializeObject(_settings, Formatting.Indented);
            var userDataFolder = _folderService.GetFolder(FolderId.UserData);
            // OpenIfExists reuses an existing settings file instead of failing when one is already
            // present.
            var file = await userDataFolder.CreateFileAsync(SettingsFileName, CreationCollisionOption.OpenIfExists);
            await file.WriteAllTextAsync(json);
        }
    }
}
