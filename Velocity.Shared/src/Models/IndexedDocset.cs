/*
 * Reads a docset whose index database lists entry types and entries directly. The name comes from
 * the plist, and the keyword prefers DashDocSetPluginKeyword over DocSetPlatformFamily. Raw
 * database type names that map to the same id are merged, and the raw names are kept so
 * GetEntriesForType can query each one.
 */
using System.Collections.Generic;
using System.Linq;
using Velocity.Shared.DocsetData;

namespace Velocity.Shared.Models
{
    public class IndexedDocset : Docset
    {
        private readonly DocsetEntryType[] _entryTypes;

        public IndexedDocset(DocsetLibraryEntry dsle, IDictionary<string, object> plist) : base(dsle)
        {
            _name = (string)plist["CFBundleName"];

            if (plist.ContainsKey("DashDocSetPluginKeyword"))
                Keyword = (string)plist["DashDocSetPluginKeyword"];
            else
                Keyword = (string)plist["DocSetPlatformFamily"];

            // For example, raw types counted 2 and 6 that share a converted id become one type
            // with count 8. Zero-count types are dropped, and the rest are ordered by
            // GetEntryTypeSortOrder.
            using (var db = OpenDatabase(_folder))
                _entryTypes = db.GetEntryTypes().GroupBy(a => ConvertToTypeId(a.EntryType))
                                .Select(g => new IndexedDocsetEntryType(g.Key, g.Sum(e => e.Count), g.Select(e => e.EntryType).ToArray()))
                                .Where(et => et.Count > 0)
                                .OrderBy(et => GetEntryTypeSortOrder(et.EntryType))
                                .ToArray<DocsetEntryType>();
        }

        public override DocsetEntryType[] EntryTypes
        {
            get { return _entryTypes; }
        }

        public override DocsetEntry[] GetEntriesForType(DocsetEntryType entryType)
        {
            var et = (IndexedDocsetEntryType)entryType;
            // ToArray runs inside the using so the queries finish before the database is disposed.
            // Entries are tagged with the raw database type name, not the merged id, and are not
            // sorted.
            using (var db = OpenDatabase(_folder))
                return et.DbEntryTypes.SelectMany(dbEntryType => db.GetEntries(dbEntryType).Select(e => FromDbEntry(dbEntryType, e))).ToArray();
        }

        private DocsetEntry FromDbEntry(string entryType, DocsetDbEntry dbEntry)
        {
            var path = RemovePathMetadata(dbEntry);
            // The literal path "\.html" is rewritten with its backslash percent-encoded as %5C.
            if (path == "\\.html")
                path = "%5C.html";
            return new DocsetEntry(this, entryType, dbEntry.Name, path);
        }
    }
}
