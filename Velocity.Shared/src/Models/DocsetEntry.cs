/*
 * Immutable entry pointing into a docset. Its constructor collapses repeated slashes in the local
 * path, and GetAbsoluteUrl asks the owning docset to resolve the stored path.
 */
using System;

namespace Velocity.Shared.Models
{
    public class DocsetEntry
    {
        public DocsetEntry(Docset docset, string entryType, string name, string path)
        {
            Docset = docset;
            EntryType = entryType;
            Name = name;
            Path = NormalizePath(path);
        }

        /// <summary>
        /// Runs of '/' before the first '#' collapse to one, for example "a//b///c.html#x//y"
        /// becomes "a/b/c.html#x//y". Paths starting with "http:" in any letter case are returned
        /// unchanged.
        /// </summary>
        private static string NormalizePath(string path)
        {
            if (path.StartsWith("http:", StringComparison.OrdinalIgnoreCase))
                return path;

            var normalizedPathBuilder = new System.Text.StringBuilder(path.Length);

            var previousCharWasPathSeparator = false;
            int index;
            for (index = 0; index < path.Length; index++)
            {
                var c = path[index];
                if (c == '#')
                    break;
                var isPathSeparator = c == '/';
                if (previousCharWasPathSeparator && isPathSeparator) continue;
                previousCharWasPathSeparator = isPathSeparator;
                normalizedPathBuilder.Append(c);
            }

            // Copies the '#' and everything after it verbatim, so slashes in the fragment are
            // kept.
            for (; index < path.Length; index++)
                normalizedPathBuilder.Append(path[index]);

            return normalizedPathBuilder.ToString();
        }

        public Docset Docset { get; private set; }
        public string EntryType { get; private set; }
        public string Name { get; private set; }
        public string Path { get; private set; }

        public string GetAbsoluteUrl()
        {
            return Docset.GetAbsoluteUrl(Path);
        }
    }
}
