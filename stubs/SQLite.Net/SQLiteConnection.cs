// Stand-in for the SQLite.Net-PCL library: the members the program calls, over Mono.Data.Sqlite.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Mono.Data.Sqlite;
using SQLite.Net.Attributes;
using SQLite.Net.Interop;

namespace SQLite.Net
{
	public class SQLiteConnection : IDisposable
	{
		private readonly SqliteConnection _conn;

		public SQLiteConnection(ISQLitePlatform sqlitePlatform, string databasePath, bool storeDateTimeAsTicks = true)
			: this(sqlitePlatform, databasePath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, storeDateTimeAsTicks)
		{
		}

		public SQLiteConnection(ISQLitePlatform sqlitePlatform, string databasePath, SQLiteOpenFlags openFlags, bool storeDateTimeAsTicks = true)
		{
			var builder = new SqliteConnectionStringBuilder { DataSource = databasePath };
			if ((openFlags & SQLiteOpenFlags.ReadWrite) == 0)
				builder.ReadOnly = true;
			if ((openFlags & SQLiteOpenFlags.Create) == 0)
				builder.FailIfMissing = true;
			_conn = new SqliteConnection(builder.ConnectionString);
			_conn.Open();
		}

		/// <summary>Runs the SQL; the values bind to its ? placeholders in order.</summary>
		public int Execute(string query, params object[] args)
		{
			using (var cmd = CreateCommand(query, args))
			{
				return cmd.ExecuteNonQuery();
			}
		}

		/// <summary>The first column of the first row, or default(T) when there is no row or it is null.</summary>
		public T ExecuteScalar<T>(string query, params object[] args)
		{
			using (var cmd = CreateCommand(query, args))
			{
				return (T)ConvertValue(cmd.ExecuteScalar(), typeof(T));
			}
		}

		/// <summary>One T per row; each column sets the property whose [Column] name (or property name) matches it.</summary>
		public List<T> Query<T>(string query, params object[] args) where T : new()
		{
			var result = new List<T>();
			using (var cmd = CreateCommand(query, args))
			using (var reader = cmd.ExecuteReader())
			{
				var properties = new PropertyInfo[reader.FieldCount];
				for (int i = 0; i < reader.FieldCount; i++)
					properties[i] = typeof(T).GetProperties().FirstOrDefault(p =>
						string.Equals(GetColumnName(p), reader.GetName(i), StringComparison.OrdinalIgnoreCase));
				while (reader.Read())
				{
					var item = new T();
					for (int i = 0; i < properties.Length; i++)
					{
						if (properties[i] != null && properties[i].CanWrite)
							properties[i].SetValue(item, ConvertValue(reader.GetValue(i), properties[i].PropertyType));
					}
					result.Add(item);
				}
			}
			return result;
		}

		/// <summary>The row of T's [Table] whose [PrimaryKey] column equals pk; throws when there is none.</summary>
		public T Get<T>(object pk) where T : new()
		{
			var table = typeof(T).GetCustomAttribute<TableAttribute>()?.Name ?? typeof(T).Name;
			var key = typeof(T).GetProperties().First(p => p.IsDefined(typeof(PrimaryKeyAttribute)));
			return Query<T>($"select * from \"{table}\" where \"{GetColumnName(key)}\" = ?", pk).First();
		}

		public void BeginTransaction()
		{
			Execute("begin transaction");
		}

		public void Commit()
		{
			Execute("commit");
		}

		public void Dispose()
		{
			_conn.Dispose();
		}

		private SqliteCommand CreateCommand(string query, object[] args)
		{
			var cmd = _conn.CreateCommand();
			cmd.CommandText = query;
			foreach (var arg in args)
				cmd.Parameters.Add(new SqliteParameter { Value = arg });
			return cmd;
		}

		private static string GetColumnName(PropertyInfo property)
		{
			return property.GetCustomAttribute<ColumnAttribute>()?.Name ?? property.Name;
		}

		private static object ConvertValue(object value, Type type)
		{
			if (value == null || value is DBNull)
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			return type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type);
		}
	}
}
