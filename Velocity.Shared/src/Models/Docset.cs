/*
 * Base class for an installed docset. It copies identity and install data from a library entry,
 * builds docset.velocity URLs under the last segment of the install folder, and opens the index
 * database. It also maps raw entry-type codes to display names and sort positions. Subclasses
 * supply the entry types and entries and set the name and keyword.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Velocity.Shared.DocsetData;

namespace Velocity.Shared.Models
{
	public abstract class Docset
	{
		public const string InfoPlistPath = @"Contents\Info.plist";
		const string IndexDbPath = @"Contents\Resources\docSet.dsidx";
		public const string ResourcesPath = @"Contents\Resources"; // doc folder

		/// <summary>
		/// The lazy .*? ends each match at the first '&gt;', so text between two tags survives.
		/// </summary>
		protected static readonly Regex DashMetadataRegex = new Regex("<dash_entry_.*?>");
		protected readonly string _folder;
		readonly string _defaultUrl;
		protected string _name;
		readonly Exception _exception;

		/// <summary>
		/// A type's position in this list is its display sort order in GetEntryTypeSortOrder.
		/// </summary>
		static readonly List<string> TypeSortOrder = new List<string>
		{
			"Class",
			"Protocol",
			"Interface",
			"Library",
			"Module",
			"Filter",
			"Service",
			"Namespace",
			"Category",
			"Constructor",
			"Method",
			"Event",
			"Binding",
			"Function",
			"Property",
			"Attribute",
			"Enum",
			"Type",
			"Union",
			"Struct",
			"Request",
			"Variable",
			"Constant",
			"Literal",
			"Keyword",
			"Operator",
			"Option",
			"Directive",
			"Exception",
			"Error",
			"Macro",
			"Guide",
			"Section"
		};

		protected Docset(DocsetLibraryEntry dsle)
		{
			Key = dsle.Key;
			Source = dsle.Source;
			Id = dsle.GetCoreId();
			Version = dsle.Version;
			_folder = dsle.InstallPath;
			_defaultUrl = dsle.StartPage;
			IconId = dsle.IconId;
		}

		public int Key { get; private set; }
		public string Source { get; private set; }
		public string Id { get; private set; }
		public string Version { get; private set; }

		public string Keyword { get; protected set; }

		public string Name => ReadOk ? _name : "Error: Unable to read docset.";

		public string GetDefaultUrl()
		{
			return GetAbsoluteUrl(_defaultUrl);
		}

		public string GetAbsoluteUrl(string relativeUrl)
		{
			// Trim leading slashes
			int i;
			// Counts leading slashes and stops early on a null url; for example "//a/b.html" gives
			// i = 2 and becomes "a/b.html", which is then appended after the folder name.
			for (i = 0; relativeUrl != null && i < relativeUrl.Length && relativeUrl[i] == '/'; i++)
			{
				continue;
			}
			if (i > 0)
			{
				relativeUrl = relativeUrl.Substring(i);
			}
			// Prepend name elements
			return "http://docset.velocity/" + Path.GetFileName(_folder) + "/" + relativeUrl;
		}

		public string IconId { get; private set; }

		public string Folder => _folder;

		public abstract DocsetEntryType[] EntryTypes { get; }

		public abstract DocsetEntry[] GetEntriesForType(DocsetEntryType entryType);

		protected internal static DocsetDatabase OpenDatabase(string folder)
		{
			return new DocsetDatabase(Path.Combine(folder, IndexDbPath), false);
		}

		bool ReadOk => _exception == null;

		public static int GetEntryTypeSortOrder(string entryType)
		{
			var index = TypeSortOrder.IndexOf(entryType);
			// Known types sort by list position, and unknown ones sort after all 33 known types,
			// ordered by first character code: "Alias" gives 33 + 65 = 98, and types that share a
			// first letter tie. An empty string throws here.
			return index != -1 ? index : TypeSortOrder.Count + entryType[0];
		}

		protected static string ConvertToTypeId(string typeName)
		{
			// Several raw codes collapse to one name, for example "clm", "instm" and "intfm" all
			// become "Method". Unmatched names pass through unchanged and then sort after the
			// known types.
			switch (typeName)
			{
				case "econst":
				case "data":
				case "clconst":
				case "const":
					return "Constant";
				case "macro":
					return "Macro";
				case "clm":
				case "intfm":
				case "instm":
				case "intfcm":
					return "Method";
				case "instp":
				case "intfp":
					return "Property";
				case "cat":
					return "Category";
				case "intf":
					return "Protocol";
				case "tdef":
				case "tag":
					return "Type";
				case "specialization":
				case "cl":
				case "tmplt":
					return "Class";
				case "func":
				case "ffunc":
				case "Functions":
					return "Function";
				case "binding":
					return "Binding";
				case "ns":
					return "Namespace";
				case "event":
				case "Events":
					return "Event";
				case "var":
					return "Variable";
				default:
					return typeName;
			}
		}

		protected static string RemovePathMetadata(DocsetDbEntry dbEntry)
		{
			return DashMetadataRegex.Replace(dbEntry.Path, "");
		}
	}
}
