// Stand-in for PlistCS: the property list formats that Plist.readPlist is asked for.
namespace PlistCS
{
    public enum plistType { Auto, Binary, Xml }
}
