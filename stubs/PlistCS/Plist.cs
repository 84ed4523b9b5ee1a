// Stand-in for PlistCS (Plist.readPlist): parses a property list through plist-cil.
using System.IO;
using Claunia.PropertyList;

namespace PlistCS
{
    public static class Plist
    {
        /// <summary>
        /// Reads an XML or binary property list; a dictionary comes back as
        /// Dictionary&lt;string, object&gt; with strings, numbers and booleans as CLR values.
        /// plist-cil detects the format itself, so plistType.Auto is the only type asked for.
        /// </summary>
        public static object readPlist(Stream stream, plistType type)
        {
            return PropertyListParser.Parse(stream).ToObject();
        }
    }
}
