using System.Collections.Generic;

namespace Velocity.Shared.Models
{
    /// <summary>
    /// A named, ordered list of library keys with their enabled flags; saved with the library.
    /// </summary>
    public class DocsetProfile
    {
        public DocsetProfile()
        {
            Entries = new List<DocsetProfileEntry>();
        }

        public string Name { get; set; }

        public List<DocsetProfileEntry> Entries { get; private set; }

        /// <summary>
        /// Appends the docset at the end, enabled.
        /// </summary>
        public void AddDocset(int key)
        {
            Entries.Add(new DocsetProfileEntry { Key = key, Enabled = true });
        }

        public void RemoveDocset(int key)
        {
            Entries.RemoveAll(a => a.Key == key);
        }

        /// <summary>
        /// Null when the key is not in this profile.
        /// </summary>
        public DocsetProfileEntry GetEntryByKey(int key)
        {
            return Entries.Find(a => a.Key == key);
        }

        /// <summary>
        /// Moves the entry at oldIndex so that it ends up at newIndex.
        /// </summary>
        public void MoveDocset(int oldIndex, int newIndex)
        {
            var entry = Entries[oldIndex];
            Entries.RemoveAt(oldIndex);
            Entries.Insert(newIndex, entry);
        }
    }
}
