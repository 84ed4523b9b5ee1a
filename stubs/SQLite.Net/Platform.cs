// Stand-in for the SQLite.Net-PCL library: the platform types the program names; Mono.Data.Sqlite loads the native sqlite3 itself.
using System;
using SQLite.Net.Interop;

namespace SQLite.Net.Interop
{
	public interface ISQLitePlatform
	{
	}

	[Flags]
	public enum SQLiteOpenFlags
	{
		ReadOnly = 1,
		ReadWrite = 2,
		Create = 4
	}
}

namespace SQLite.Net.Platform.Win32
{
	public class SQLitePlatformWin32 : ISQLitePlatform
	{
	}
}
