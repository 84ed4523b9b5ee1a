/*
 * Represents a library entry that could not be loaded: a name marked as broken, an empty keyword,
 * and no entry types or entries, so lists can show it without special cases.
 */
using System.IO;

namespace Velocity.Shared.Models
{
    public class BrokenDocset : Docset
    {
        private readonly DocsetEntryType[] _emptyEntryTypes = new DocsetEntryType[0];
        private readonly DocsetEntry[] _emptyEntries = new DocsetEntry[0];

        public BrokenDocset(DocsetLibraryEntry dsle, string error) : base(dsle)
        {
            // For example, an Id of "Foo.docset" gives the name ">>>Foo is broken!".
            _name = ">>>" + Path.GetFileNameWithoutExtension(dsle.Id) + " is broken!";
            Keyword = "";
        }

        public override DocsetEntryType[] EntryTypes
        {
            get { return _emptyEntryTypes; }
        }

        public override DocsetEntry[] GetEntriesForType(DocsetEntryType entryType)
        {
            return _emptyEntries;
        }
    }
}
