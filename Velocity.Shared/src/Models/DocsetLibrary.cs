/*
 * Keeps the installed docset entries and the profiles that enable them. Each added entry gets a
 * key one above the highest key so far. Adding or removing an entry also updates every profile,
 * keeping profiles in step with the list. After deserialization the counter is rebuilt from the
 * stored keys. UpdateFrom0To1 migrates old libraries by dropping entries that share an install
 * folder name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

namespace Velocity.Shared.Models
{
    public class DocsetLibrary
    {
        /// <summary>
        /// Highest key handed out so far; it is 0 for an empty library, so the first key is 1.
        /// </summary>
        private int _lastKey;

        public DocsetLibrary()
        {
            Docsets = new List<DocsetLibraryEntry>();
            Profiles = new List<DocsetProfile>();
        }

        /// <summary>
        /// Gives the library one profile named "Default" and sets Version to 1.
        /// </summary>
        public void InitializeNewLibrary()
        {
            Profiles.Add(new DocsetProfile{Name = "Default"});
            Version = 1;
        }

        public DateTimeOffset LastUpdateCheck { get; set; }

        public int Version { get; set; }

        public List<DocsetLibraryEntry> Docsets { get; private set; }
        public List<DocsetProfile> Profiles { get; private set; }

        /// <summary>
        /// Find returns null when no entry has this key.
        /// </summary>
        public DocsetLibraryEntry GetDocsetEntry(int key)
        {
            return Docsets.Find(a => a.Key == key);
        }

        public void AddDocset(DocsetLibraryEntry entry)
        {
            // Pre-increment means the key is assigned before the entry is added to each profile.
            entry.Key = ++_lastKey;
            Docsets.Add(entry);
            foreach (DocsetProfile profile in Profiles)
                profile.AddDocset(entry.Key);
        }

        /// <summary>
        /// Profiles are told to remove the key even when no library entry had it.
        /// </summary>
        public void RemoveDocset(int key)
        {
            int index = Docsets.FindIndex(a => a.Key == key);
            if (index != -1)
                Docsets.RemoveAt(index);
            foreach (DocsetProfile profile in Profiles)
                profile.RemoveDocset(key);
        }

        #region Deserialization code and events

        [OnDeserialized]
        internal void OnDeserialized(StreamingContext context)
        {
            // Max throws on an empty sequence, hence the guard; with no entries _lastKey stays 0.
            if (Docsets.Count > 0)
                _lastKey = Docsets.Max(a => a.Key);
        }

        #endregion

        #region Backwards compatibility stuff

        public void UpdateFrom0To1()
        {
            var toRemove = new List<DocsetLibraryEntry>();

            var docsetsByPath = new Dictionary<string, DocsetLibraryEntry>();
            // When two entries share a file name, the later one wins. For example, entries at
            // ".../a/X.docset" then ".../b/X.docset" keep the second and mark the first for
            // removal.
            foreach (var docset in Docsets)
            {
                string targetPath = Path.GetFileName(docset.InstallPath);
                DocsetLibraryEntry existingEntry;
                if (!docsetsByPath.TryGetValue(targetPath, out existingEntry))
                    docsetsByPath.Add(targetPath, docset);
                else
                {
                    toRemove.Add(existingEntry);
                    docsetsByPath[targetPath] = docset;
                }
            }

            // Removal happens after the loop, because RemoveDocset changes Docsets while it would
            // still be enumerated.
            foreach (var docset in toRemove)
                RemoveDocset(docset.Key);

            Version = 1;
        }

        #endregion
    }
}
