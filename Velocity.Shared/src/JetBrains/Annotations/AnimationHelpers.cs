namespace PlistCS
{
    public enum plistType { Auto, Binary, Xml }
}
