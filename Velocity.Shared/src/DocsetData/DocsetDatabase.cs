/*
 * Maps a docset's SQLite database onto small row classes: ZCONTAINER rows, searchIndex entries and
 * per-type entry counts. DocsetDatabase opens the file through the shared platform's SQLite
 * implementation, checks whether a searchIndex table exists, and can then list the entry types
 * with their counts and the entries of one type sorted by name. Both listing queries read
 * searchIndex, so callers should check HasSearchIndex first.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite.Net;
using SQLite.Net.Interop;
using SQLite.Net.Attributes;

namespace Velocity.Shared.DocsetData
{
	[Table ("ZCONTAINER")]
	public class DocsetDbContainer
	{
		[PrimaryKey]
		[Column ("Z_PK")]
		public int Number { get; set; }

		[Column ("ZCONTAINERNAME")]
		public string Name { get; set; }
	}

	public class DocsetDatabase : SQLiteConnection
	{
		public DocsetDatabase(string databasePath, bool storeDateTimeAsTicks = false)
			: base (Velocity.Shared.Platform.SqlitePlatform, databasePath, storeDateTimeAsTicks)
		{
		}

		public DocsetDatabase(string databasePath, SQLiteOpenFlags openFlags, bool storeDateTimeAsTicks = false)
			: base (Velocity.Shared.Platform.SqlitePlatform, databasePath, openFlags, storeDateTimeAsTicks)
		{
		}

		public bool HasSearchIndex()
		{
			// sqlite_master lists every schema object, so a count of exactly one table named
			// searchIndex means the index is present.
			int count = ExecuteScalar<int>("select count(name) from sqlite_master where type='table' and name='searchIndex'");
			return count == 1;
		}

		public IEnumerable<DocsetDbEntryType> GetEntryTypes()
		{
			// The alias "count" makes the grouped result match the Column names on
			// DocsetDbEntryType, which Query maps by column name.
			return Query<DocsetDbEntryType>("select type, count(*) as count from searchIndex group by type");
		}

		public IEnumerable<DocsetDbEntry> GetEntries(string entryType)
		{
			// The entry type is passed as a bound parameter, not concatenated into the SQL text.
			return Query<DocsetDbEntry>("select id, name, path from searchIndex where type=? order by name", entryType);
		}
	}

	public class DocsetDbEntry
	{
		[PrimaryKey]
		[Column ("id")]
		public int Id { get; set; }

		[Column ("name")]
		public string Name { get; set; }

		[Column ("path")]
		public string Path { get; set; }
	}

	public class DocsetDbEntryType
	{
		[Column ("type")]
		public string EntryType { get; set; }

		[Column ("count")]
		public int Count { get; set; }

		/// <summary>
		/// The query returns no column for Tag, so after Query it keeps its default of null.
		/// </summary>
		public object Tag { get; set; }
	}

	public class SQLiteColumn
	{
		[Column ("name")]
		public string Name { get; set; }
	}
}
