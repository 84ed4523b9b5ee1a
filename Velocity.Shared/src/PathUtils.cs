using System;

namespace Velocity.Shared
{
    /// <summary>
    /// File name parts of '/'-separated paths such as URL paths; "a/b/c.tgz" has the file name
    /// "c.tgz" and the extension ".tgz".
    /// </summary>
    public static class PathUtils
    {
        public static string GetFileName(string path)
        {
            return path.Substring(path.LastIndexOf('/') + 1);
        }

        /// <summary>
        /// Includes the dot; empty when the file name has none.
        /// </summary>
        public static string GetExtension(string path)
        {
            string fileName = GetFileName(path);
            int index = fileName.LastIndexOf('.');
            return index == -1 ? string.Empty : fileName.Substring(index);
        }

        public static string GetFileNameWithoutExtension(string path)
        {
            string fileName = GetFileName(path);
            int index = fileName.LastIndexOf('.');
            return index == -1 ? fileName : fileName.Substring(0, index);
        }

        /// <summary>
        /// Uses the unescaped path of the URI, without its query.
        /// </summary>
        public static string GetFileNameWithoutExtension(Uri uri)
        {
            return GetFileNameWithoutExtension(uri.GetComponents(UriComponents.Path, UriFormat.Unescaped));
        }
    }
}
