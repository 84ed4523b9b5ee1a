/*
 * Persisted record of one installed docset: its source, ids, version, install location and format
 * versions.
 */
using System;
using System.IO;

namespace Velocity.Shared.Models
{
    public class DocsetLibraryEntry
    {
        public int Key { get; set; }
        public string Source { get; set; }
        public string Id { get; set; }
        public string Version { get; set; }
        public string InstallPath { get; set; }
        public string IconId { get; set; }
        public string StartPage { get; set; }

        public int IndexVersion { get; set; }

        public int StorageVersion { get; set; }

        /// <summary>
        /// Plain concatenation, for example Source "Dash" and Id "X" give "DashX".
        /// </summary>
        public string GetFullId()
        {
            return Source + Id;
        }

        /// <summary>
        /// For Import, one extension is stripped and then a trailing ".docset" (7 characters) is
        /// removed: "Foo.docset.tgz" becomes "Foo.docset", then "Foo". An unknown Source throws
        /// InvalidOperationException.
        /// </summary>
        public string GetCoreId()
        {
            switch (Source)
            {
                case "Dash":
                    return Path.GetFileNameWithoutExtension(Id);
                case "Import":
                    var result = Path.GetFileNameWithoutExtension(Id);
                    if (result.EndsWith(".docset"))
                        result = result.Substring(0, result.Length - 7);
                    return result;
                case "DashUserContrib":
                    return Id;
                default:
                    throw new InvalidOperationException("Invalid docset entry source type.");
            }
        }
    }
}
