namespace Velocity.Shared.ViewModels
{
    /// <summary>
    /// Coarse state with no Installing step; DocsetStatus below adds it.
    /// </summary>
    public enum DocsetState
    {
        Available,
        Downloading,
        Installed,
        // Names the Dash add-docsets view uses.
        IsNotInstalled = Available,
        IsInstalled = Installed
    }

    /// <summary>
    /// Finer status that separates installing from downloading.
    /// </summary>
    public enum DocsetStatus
    {
        Available,
        Downloading,
        Installing,
        Installed,
        // Names the user-contributed add-docsets view uses; a download shows as a busy Update.
        Download = Available,
        Update = Downloading,
        Ready = Installed
    }
}
