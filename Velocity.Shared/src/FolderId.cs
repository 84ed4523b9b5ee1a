/*
 * Names folder locations; several aliases share one underlying value, e.g. Logs equals UserData.
 */
namespace Velocity.Shared
{
    public enum FolderId
    {
        Resources,
        UserData,
        DefaultDocset,
        Docsets = DefaultDocset,
        Local = UserData,
        Home = UserData,
        User = UserData,
        Logs = UserData
    }
}
