/*
 * Stores a docset's resources as gzip-compressed blobs in one SQLite file, Resources.db, under
 * Contents\Resources. CreateAsync makes that folder if needed and returns a writer that creates
 * the schema and opens one transaction. Each AddResource inserts into that transaction, and
 * Dispose commits it before building the unique path index. OpenAsync returns a read-only reader
 * that maps a path to a file key and hands back a callback that decompresses the blob into a
 * caller's stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using JetBrains.Annotations;
using PCLStorage;
using SQLite.Net;
using SQLite.Net.Attributes;
using SQLite.Net.Interop;

namespace Velocity.Shared.Services
{
	public class SQLiteResourceFileStrategy : IResourceFileStrategy
	{
		private const string ResourcesDbName = "Resources.db";

		public async Task<IResourceFileWriter> CreateAsync(string docsetPath)
		{
			IFolder docsetFolder = await FileSystem.Current.GetFolderFromPathAsync(docsetPath);
			IFolder resourcesFolder = await docsetFolder.CreateFolderAsync(@"Contents\Resources", CreationCollisionOption.OpenIfExists);
			return new SQLiteFileWriter(resourcesFolder.Path);
		}

		public async Task<IResourceFileReader> OpenAsync(string docsetPath)
		{
			IFolder docsetFolder = await FileSystem.Current.GetFolderFromPathAsync(docsetPath);
			IFolder resourcesFolder = await docsetFolder.GetFolderAsync(@"Contents\Resources");
			CheckResourcesFolder(resourcesFolder, docsetPath);
			return new SQLiteFileReader(resourcesFolder.Path);
		}

		/// <summary>
		/// A null folder becomes an IOException whose Data carries the docset path under
		/// DocsetFolder.
		/// </summary>
		private static void CheckResourcesFolder(IFolder resourcesFolder, string docsetPath)
		{
			if (resourcesFolder != null)
			{
				return;
			}

			var ex = new IOException($"Resources folder does not exist in docset folder.");
			ex.Data.Add("DocsetFolder", docsetPath);
			throw ex;
		}

		private class SQLiteFileWriter : IResourceFileWriter
		{
			private readonly SQLiteConnection _conn;

			internal SQLiteFileWriter(string resourcesPath)
			{
				_conn = new SQLiteConnection(Platform.SqlitePlatform, Path.Combine(resourcesPath, ResourcesDbName), SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, false);
				try
				{
					// Synchronous writes and the journal are turned off, so the bulk load is fast
					// but has no protection against an interrupted write.
					_conn.Execute("PRAGMA page_size = 8192; PRAGMA synchronous = OFF; PRAGMA journal_mode = OFF;");
					// The tables are created without "if not exists", so this fails when Resources.db
					// already holds them; the connection is closed then.
					CreateDbSchema();
					_conn.BeginTransaction();
				}
				catch
				{
					_conn.Dispose();
					throw;
				}
			}

			public void AddResource(string path, Action<Stream> resourceWriter)
			{
				byte[] content;

				using (var ms = new MemoryStream())
				{
					// The gzip stream is closed before ToArray so its final block and trailer
					// reach the MemoryStream; ToArray still works after that stream has been
					// closed.
					using (var gzip = new GZipStream(ms, CompressionMode.Compress))
					{
						resourceWriter(gzip);
					}

					content = ms.ToArray();
				}

				AddFile(path, content);
			}

			public void Dispose()
			{
				// The unique path index is built after the bulk insert, which keeps inserts cheap.
				// A duplicate path makes index creation fail here, and the connection is still closed.
				try
				{
					_conn.Commit();
					_conn.Execute("create unique index FilePathIndex on FilePaths(Path);");
				}
				finally
				{
					_conn.Dispose();
				}
			}

			private void CreateDbSchema()
			{
				_conn.Execute("create table Files (  Key integer primary key not null,  Content blob not null);");
				// Path uses collate nocase, so lookups by Path ignore ASCII case.
				_conn.Execute("create table FilePaths (  FileKey integer not null,  Path char(500) not null collate nocase); ");
			}

			/// <summary>
			/// The second insert takes last_insert_rowid from the first, so both statements must
			/// run back to back on this connection to link the path to its blob.
			/// </summary>
			private void AddFile(string path, byte[] content)
			{
				_conn.Execute("insert into Files(Content) values (?)", content);
				_conn.Execute("insert into FilePaths(FileKey, Path) values (last_insert_rowid(),?);", path);
			}
		}

		private class SQLiteFileReader : IResourceFileReader
		{
			private readonly SQLiteConnection _conn;

			internal SQLiteFileReader(string resourcesPath)
			{
				_conn = new SQLiteConnection(Platform.SqlitePlatform, Path.Combine(resourcesPath, ResourcesDbName), SQLiteOpenFlags.ReadOnly, false);
			}

			public string FindFirstMatch(IList<string> pathsToTry)
			{
				foreach (string path in pathsToTry)
				{
					// Paths are looked up with a Documents/ prefix but returned without it; a key
					// of 0 means no row matched.
					if (_conn.ExecuteScalar<int>("select FileKey from FilePaths where Path=?", "Documents/" + path) > 0)
					{
						return path;
					}
				}

				return null;
			}

			public Action<Stream> GetResourceReader(string path)
			{
				int fileKey = _conn.ExecuteScalar<int>("select FileKey from FilePaths where Path=?", path);

				// Keys come from an integer primary key, which SQLite assigns starting at 1, so 0
				// only signals no match.
				if (fileKey == 0)
				{
					return null;
				}

				var file = _conn.Get<File>(fileKey);

				// The blob is read now, so the callback never touches the connection and can run
				// after Dispose; each call decompresses the content afresh into the given stream.
				return s =>
				{
					using (var ms = new MemoryStream(file.Content))
					{
						using (var gzip = new GZipStream(ms, CompressionMode.Decompress))
						{
							gzip.CopyTo(s);
						}
					}
				};
			}

			public void Dispose()
			{
				_conn.Dispose();
			}

			[UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
			private class FilePath
			{
				[Column("Path")]
				public string Path { get; set; }
			}

			[Table("Files")]
			[UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
			private class File
			{
				[PrimaryKey, Column("Key")]
				public int Key { get; set; }

				[Column("Content")]
				public byte[] Content { get; set; }
			}
		}
	}
}
