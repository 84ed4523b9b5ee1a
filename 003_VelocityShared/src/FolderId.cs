namespace Velocity.Shared
{
    /// <summary>
    /// Well-known folders that the platform folder service resolves.
    /// </summary>
    public enum FolderId
    {
        Resources,
        UserData,
        DefaultDocset
    }
}
