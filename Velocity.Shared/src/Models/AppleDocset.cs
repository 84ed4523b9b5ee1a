/*
 * Reads an Apple-format docset from its SQLite index. The constructor takes the bundle id, name
 * and platform family from the plist. It then opens the database once to probe the schema: the
 * JavaScript language key, whether a NodeURL entity exists, and whether ZNODE has a ZKDOCUMENTTYPE
 * column. It also builds the entry type list. The cached flags later decide which SQL
 * GetSpecialEntryTypeCount and GetSpecialEntries run. GetEntriesForType opens a fresh connection
 * per call and returns entries sorted by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite.Net.Attributes;
using Velocity.Shared.DocsetData;

namespace Velocity.Shared.Models
{
    public class AppleDocset : Docset
    {
        public const string KeyDocSetPlatformFamily = "DocSetPlatformFamily";

        private readonly string _id;
        private readonly DocsetEntryType[] _entryTypes;
        private readonly int _javascriptId;
        private readonly bool _hasNodeUrlTable;
        private readonly bool _hasDocumentTypeColumn;

        public AppleDocset(DocsetLibraryEntry dsle, IDictionary<string, object> plist) : base(dsle)
        {
            _id = (string)plist["CFBundleIdentifier"];
            _name = (string)plist["CFBundleName"];
            Keyword = (string)plist[KeyDocSetPlatformFamily];

            using (var conn = OpenDatabase(_folder))
            {
                // This key is used to leave JavaScript tokens out of both the type counts and the
                // entry queries.
                _javascriptId = conn.ExecuteScalar<int>("select Z_PK from ZAPILANGUAGE where ZFULLNAME='JavaScript'");
                // count(*) is read as a bool, so any matching row means true. The flag chooses
                // between the 'folder' node-type queries and the numeric node type joined with
                // ZNODEURL.
                _hasNodeUrlTable = conn.ExecuteScalar<bool>("select count(*) from Z_PRIMARYKEY where Z_NAME='NodeURL'");
                // Without this column, Guide and Sample counts are 0, so GetEntryTypes filters
                // those types out.
                _hasDocumentTypeColumn = GetHasDocumentTypeColumn(conn);
                // ToArray forces the lazy LINQ pipeline to run its queries while the connection is
                // still open.
                _entryTypes = GetEntryTypes(conn).ToArray();
            }
        }

        public override DocsetEntryType[] EntryTypes
        {
            get { return _entryTypes; }
        }

        public override DocsetEntry[] GetEntriesForType(DocsetEntryType entryType)
        {
            using (var conn = OpenDatabase(_folder))
            {
                // Only types built by this class work here; any other DocsetEntryType makes the
                // cast throw InvalidCastException.
                var appleEntryType = (AppleDocsetEntryType)entryType;
                // GetEntries is lazy, so ToArray must run inside the using block, before the
                // connection is disposed.
                return GetEntries(conn, appleEntryType)
                    .OrderBy(e => e.Name)
                    .ToArray();
            }
        }

        private static bool GetHasDocumentTypeColumn(SQLite.Net.SQLiteConnection conn)
        {
            var columns = conn.Query<SQLiteColumn>("pragma table_info('ZNODE')");
            return columns.Any(a => a.Name == "ZKDOCUMENTTYPE");
        }

        private IEnumerable<DocsetEntryType> GetEntryTypes(SQLite.Net.SQLiteConnection conn)
        {
            // The SQL returns one row per ZTOKENTYPE with its name and token count. Rows whose
            // names map to the same id through ConvertToTypeId are merged, summing counts and
            // keeping each token type key. For example, keys 4 and 9 with counts 3 and 5 under one
            // id become one type with count 8 and TokenTypes [4, 9]. Zero-count types are then
            // dropped.
            return conn.Query<AppleEntryType>("select ZTYPENAME, count(*) as count, ZTOKENTYPE " +
                                              "from ZTOKEN " +
                                              "join ZTOKENTYPE as ZTT on ZTT.Z_PK=ZTOKENTYPE " +
                                              "where ZLANGUAGE!=? " + 
                                              "group by ZTOKENTYPE", _javascriptId)
                .GroupBy(a => ConvertToTypeId(a.TypeName))
                .Select(g => new AppleDocsetEntryType(g.Key, g.Sum(e => e.Count), g.Select(e => e.TokenType).ToArray()))
                .Concat(GetSpecialEntryTypes(conn))
                .Where(et => et.Count > 0)
                .OrderBy(et => GetEntryTypeSortOrder(et.EntryType));
        }

        private IEnumerable<DocsetEntryType> GetSpecialEntryTypes(SQLite.Net.SQLiteConnection conn)
        {
            // Only the iphoneos and macosx platform families get the Guide and Sample types;
            // every other docset returns none.
            if (Keyword != "iphoneos" && Keyword != "macosx")
                return Enumerable.Empty<DocsetEntryType>();
            // A null TokenTypes marks these two as special for GetEntries. Document type 0 pairs
            // with Guide and 1 with Sample, matching the arguments used in GetEntries.
            return new[]
            {
                new AppleDocsetEntryType("Guide", GetSpecialEntryTypeCount(conn, 0), null),
                new AppleDocsetEntryType("Sample", GetSpecialEntryTypeCount(conn, 1), null)
            };
        }

        private IEnumerable<DocsetEntry> GetEntries(SQLite.Net.SQLiteConnection conn, AppleDocsetEntryType entryType)
        {
            // Both checks are needed so that a regular token type whose converted id happens to be
            // "Guide" still goes through the token query.
            if (entryType.EntryType == "Guide" && entryType.TokenTypes == null)
                return GetSpecialEntries(conn, "Guide", 0);
            if (entryType.EntryType == "Sample" && entryType.TokenTypes == null)
                return GetSpecialEntries(conn, "Sample", 1);
            // One query runs per merged token type key and the results are concatenated. A
            // non-null anchor is appended as "#anchor" to the file path.
            return entryType.TokenTypes.SelectMany(tt =>
                conn.Query<DocsetDbEntry>("select ZTOKENNAME as name, (case when ZTMI.ZANCHOR is null then ZPATH else (ZPATH || '#' || ZTMI.ZANCHOR) end) as path " +
                                                  "from ZTOKEN as ZT " +
                                                  "join ZTOKENMETAINFORMATION as ZTMI on ZTMI.ZTOKEN = ZT.Z_PK " +
                                                  "join ZFILEPATH as ZF on ZF.Z_PK = ZTMI.ZFILE " +
                                                  "where ZLANGUAGE!=? and ZTOKENTYPE==?", _javascriptId, tt)
                    .Select(e => EntryFromDbEntry(entryType.EntryType, e)));
        }

        /// <summary>
        /// Uses the same _hasNodeUrlTable branch as GetSpecialEntries: node type 'folder' without
        /// NodeURL, node type 2 with it.
        /// </summary>
        private int GetSpecialEntryTypeCount(SQLite.Net.SQLiteConnection conn, int documentType)
        {
            // Returning 0 here makes GetEntryTypes drop the Guide or Sample type.
            if (!_hasDocumentTypeColumn)
                return 0;
            if (!_hasNodeUrlTable)
                return conn.ExecuteScalar<int>("select count(*) from ZNODE where ZKDOCUMENTTYPE=? and ZKNODETYPE='folder'",
                    documentType);
            return conn.ExecuteScalar<int>("select count(*) from ZNODE where ZKDOCUMENTTYPE=? and ZKNODETYPE=2", documentType);
        }

        /// <summary>
        /// Without NodeURL, the path comes from ZKPATH on folder nodes. Otherwise it comes from
        /// ZPATH via a join to ZNODEURL on node type 2. Both queries sort by name, and
        /// GetEntriesForType sorts again.
        /// </summary>
        private IEnumerable<DocsetEntry> GetSpecialEntries(SQLite.Net.SQLiteConnection conn, string entryType, int documentType)
        {
            if (!_hasNodeUrlTable)
                return conn.Query<DocsetDbEntry>("select ZKNAME as name, ZKPATH as path from ZNODE as ZN " +
                                                 "where ZKDOCUMENTTYPE=? and ZKNODETYPE='folder' order by ZKNAME", documentType)
                    .Select(e => EntryFromDbEntry(entryType, e));
            return conn.Query<DocsetDbEntry>("select ZKNAME as name, ZPATH as path from ZNODE as ZN " +
                                              "join ZNODEURL as ZNU on ZNU.ZNODE = ZN.Z_PK where ZKDOCUMENTTYPE=? and " +
                                              "ZKNODETYPE=2 order by ZKNAME",
                                              documentType)
                .Select(e => EntryFromDbEntry(entryType, e));
        }

        /// <summary>
        /// The path has its metadata stripped by the base class here, then is normalized again by
        /// the DocsetEntry constructor.
        /// </summary>
        private DocsetEntry EntryFromDbEntry(string entryType, DocsetDbEntry dbEntry)
        {
            var path = RemovePathMetadata(dbEntry);
            return new DocsetEntry(this, entryType, dbEntry.Name, path);
        }

        /// <summary>
        /// Row shape for the GetEntryTypes query; each Column name must match a select alias.
        /// </summary>
        private class AppleEntryType
        {
            [Column("ZTYPENAME")]
            public string TypeName { get; set; }
            [Column("count")]
            public int Count { get; set; }
            [Column("ZTOKENTYPE")]
            public int TokenType { get; set; }
        }
    }

    /// <summary>
    /// Keeps the token type keys behind a merged type; the array is null for the Guide and Sample
    /// types.
    /// </summary>
    public class AppleDocsetEntryType : DocsetEntryType
    {
        public AppleDocsetEntryType(string entryType, int count, int[] tokenTypes) : base(entryType, count)
        {
            TokenTypes = tokenTypes;
        }

        public int[] TokenTypes { get; private set; }
    }
}
