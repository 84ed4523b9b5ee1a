using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velocity.Shared.Framework;
using Velocity.Shared.Models;

namespace Velocity.Shared.Services
{
    /// <summary>
    /// Keeps one Docset per library entry. AllDocsets follows the active profile's order, which
    /// the manage list mirrors by index; VisibleDocsets is its enabled part, or while a context is
    /// set the docsets with the context's keys.
    /// </summary>
    public class DocsetsManager : NotifyPropertyChangedBase, IDocsetsManager
    {
        private readonly IDocsetLibraryAccess _libraryAccess;
        private readonly IDocsetFactory _docsetFactory;
        private readonly IFolderService _folderService;
        private readonly TaskCompletionSource<bool> _tcsLoaded = new TaskCompletionSource<bool>();
        private readonly Dictionary<int, Docset> _docsetsByKey = new Dictionary<int, Docset>();
        private readonly HashSet<int> _updatingDocsets = new HashSet<int>();
        private readonly object _sync = new object();
        private DocsetLibrary _library;
        private IEnumerable<Docset> _allDocsets;
        private IEnumerable<Docset> _visibleDocsets;
        private int[] _contextKeys;

        public DocsetsManager(IDocsetLibraryAccess libraryAccess, IDocsetFactory docsetFactory, IFolderService folderService)
        {
            _libraryAccess = libraryAccess;
            _docsetFactory = docsetFactory;
            _folderService = folderService;
        }

        public async Task Load()
        {
            var library = await _libraryAccess.GetLibraryAsync();
            // Opening every docset reads its plist and database, so it is kept off the caller's
            // thread.
            var docsets = await Task.Run(() => library.Docsets.ToList().Select(_docsetFactory.CreateDocset).ToList());
            lock (_sync)
            {
                _library = library;
                foreach (var docset in docsets)
                    _docsetsByKey[docset.Key] = docset;
            }
            Publish(true);
            _tcsLoaded.TrySetResult(true);
        }

        public Task WaitForLoad()
        {
            return _tcsLoaded.Task;
        }

        public IEnumerable<Docset> AllDocsets => _allDocsets;

        public IEnumerable<Docset> VisibleDocsets => _visibleDocsets;

        public DocsetProfile ActiveProfile => _library?.Profiles.First();

        public IEnumerable<DocsetProfileEntry> ProfileEntries => ActiveProfile?.Entries;

        public int GetLibraryKey(string source, string id)
        {
            return _library?.Docsets.Find(a => a.Source == source && a.Id == id)?.Key ?? 0;
        }

        public DateTimeOffset LastUpdateCheck
        {
            get { return _library?.LastUpdateCheck ?? default(DateTimeOffset); }
            set { _libraryAccess.UpdateLibraryAsync(l => l.LastUpdateCheck = value); }
        }

        /// <summary>
        /// The library gives the entry its key and appends it to every profile, enabled.
        /// </summary>
        public async Task AddDocsetAsync(DocsetLibraryEntry entry)
        {
            await _libraryAccess.UpdateLibraryAsync(l =>
            {
                l.AddDocset(entry);
                AddLoaded(_docsetFactory.CreateDocset(entry));
            });
            Publish(true);
        }

        /// <summary>
        /// Drops the docset from the library and every profile, then deletes its folder.
        /// </summary>
        public async Task RemoveDocsetAsync(int key)
        {
            DocsetLibraryEntry entry = null;
            await _libraryAccess.UpdateLibraryAsync(l =>
            {
                entry = l.GetDocsetEntry(key);
                l.RemoveDocset(key);
                RemoveLoaded(key);
            });
            Publish(true);
            await DeleteFolderAsync(entry);
        }

        /// <summary>
        /// Like RemoveDocsetAsync, but the profiles keep the key in its place for the new version.
        /// </summary>
        public async Task RemoveDocsetForUpdateAsync(int key)
        {
            DocsetLibraryEntry entry = null;
            await _libraryAccess.UpdateLibraryAsync(l =>
            {
                entry = l.GetDocsetEntry(key);
                l.Docsets.Remove(entry);
                RemoveLoaded(key);
            });
            Publish(true);
            await DeleteFolderAsync(entry);
        }

        /// <summary>
        /// The entry comes back under the key it had before the update, so it keeps its profile
        /// slot; a profile that lost the key meanwhile gets it appended.
        /// </summary>
        public async Task AddDocsetForUpdateAsync(DocsetLibraryEntry newEntry)
        {
            await _libraryAccess.UpdateLibraryAsync(l =>
            {
                l.Docsets.Add(newEntry);
                foreach (var profile in l.Profiles.Where(p => p.GetEntryByKey(newEntry.Key) == null))
                    profile.AddDocset(newEntry.Key);
                AddLoaded(_docsetFactory.CreateDocset(newEntry));
            });
            Publish(true);
        }

        /// <summary>
        /// Changed at once, as the manage rows read the same profile entry, then saved.
        /// </summary>
        public void SetDocsetEnabled(int key, bool enabled)
        {
            ActiveProfile.GetEntryByKey(key).Enabled = enabled;
            SaveAsync();
        }

        public void NotifyProfileChanged()
        {
            Publish(false);
        }

        /// <summary>
        /// The indices are positions in AllDocsets, as the manage list shows them; the caller has
        /// already moved its own rows, so only VisibleDocsets is announced.
        /// </summary>
        public void ChangeProfileDocsetOrder(int oldIndex, int newIndex)
        {
            var all = _allDocsets.ToList();
            var entries = ActiveProfile.Entries;
            int oldPosition = entries.FindIndex(a => a.Key == all[oldIndex].Key);
            int newPosition = entries.FindIndex(a => a.Key == all[newIndex].Key);
            lock (_sync)
                ActiveProfile.MoveDocset(oldPosition, newPosition);
            SaveAsync();
            Publish(false);
        }

        public int GetIndexVersion(Docset docset)
        {
            return _library?.GetDocsetEntry(docset.Key)?.IndexVersion ?? 0;
        }

        public void NotifyIndexComplete(int key, int indexVersion)
        {
            _libraryAccess.UpdateLibraryAsync(l =>
            {
                var entry = l.GetDocsetEntry(key);
                if (entry != null)
                    entry.IndexVersion = indexVersion;
            });
        }

        public void SetContextVisibleDocsets(int[] keys)
        {
            _contextKeys = keys;
            Publish(false);
        }

        public void ClearContextVisibleDocsets()
        {
            _contextKeys = null;
            Publish(false);
        }

        public void AddUpdatingDocset(int key)
        {
            lock (_sync)
                _updatingDocsets.Add(key);
        }

        public void RemoveUpdatingDocset(int key)
        {
            lock (_sync)
                _updatingDocsets.Remove(key);
        }

        private void AddLoaded(Docset docset)
        {
            lock (_sync)
                _docsetsByKey[docset.Key] = docset;
        }

        private void RemoveLoaded(int key)
        {
            lock (_sync)
                _docsetsByKey.Remove(key);
        }

        /// <summary>
        /// Saves in turn with the other library changes, as two writers cannot share the file.
        /// </summary>
        private Task SaveAsync()
        {
            return _libraryAccess.UpdateLibraryAsync(l => { });
        }

        private Task DeleteFolderAsync(DocsetLibraryEntry entry)
        {
            return string.IsNullOrEmpty(entry?.InstallPath) ? Task.FromResult(0) : _folderService.DeleteFolderAsync(entry.InstallPath);
        }

        /// <summary>
        /// Rebuilds both lists from the profile; AllDocsets is announced only when allChanged.
        /// </summary>
        private void Publish(bool allChanged)
        {
            lock (_sync)
            {
                var entries = ActiveProfile.Entries.Where(a => _docsetsByKey.ContainsKey(a.Key)).ToList();
                _allDocsets = entries.Select(a => _docsetsByKey[a.Key])
                    .Concat(_docsetsByKey.Values.Where(d => ActiveProfile.GetEntryByKey(d.Key) == null)).ToList();
                _visibleDocsets = entries.Where(a => _contextKeys != null ? _contextKeys.Contains(a.Key) : a.Enabled)
                    .Select(a => _docsetsByKey[a.Key]).ToList();
            }
            if (allChanged)
                FirePropertyChanged(nameof(AllDocsets));
            FirePropertyChanged(nameof(VisibleDocsets));
        }
    }
}
