/*
 * Central access to the loaded docsets. It covers loading, all and visible docsets, the active
 * profile and its ordered entries, and enabling or removing docsets by integer library key. It
 * also tracks index versions and which docsets are being updated. It raises PropertyChanged, and
 * WaitForLoad returns a task to await loading.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Velocity.Shared.Models;

namespace Velocity.Shared.Services
{
    public interface IDocsetsManager : INotifyPropertyChanged
    {
        // high level docset elements
        Task Load();
        IEnumerable<Docset> AllDocsets { get; }
        IEnumerable<Docset> VisibleDocsets { get; }
        IEnumerable<DocsetProfileEntry> ProfileEntries { get; }
        /// <summary>
        /// Maps a source and id to the integer key that the key-based members take.
        /// </summary>
        int GetLibraryKey(string source, string id);
        DocsetProfile ActiveProfile { get; }
        Task RemoveDocsetAsync(int key);
        Task AddDocsetAsync(DocsetLibraryEntry entry);
        void SetDocsetEnabled(int key, bool enabled);
        void NotifyProfileChanged();
        void ChangeProfileDocsetOrder(int oldIndex, int newIndex);

        // index progress
        int GetIndexVersion(Docset docset);
        void NotifyIndexComplete(int key, int indexVersion);

        Task WaitForLoad();
        void SetContextVisibleDocsets(int[] keys);
        void ClearContextVisibleDocsets();
        /// <summary>
        /// Exposes the last time an update check was performed.
        /// </summary>
        DateTimeOffset LastUpdateCheck { get; set; }

        // updates
        void AddUpdatingDocset(int key);
        void RemoveUpdatingDocset(int key);
        Task RemoveDocsetForUpdateAsync(int key);
        Task AddDocsetForUpdateAsync(DocsetLibraryEntry newEntry);
    }
}
