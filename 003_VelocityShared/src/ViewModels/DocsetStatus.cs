namespace Velocity.Shared.ViewModels
{
    /// <summary>
    /// Coarse state with no Installing step; DocsetStatus below adds it.
    /// </summary>
    public enum DocsetState
    {
        Available,
        Downloading,
        Installed
    }

    /// <summary>
    /// Finer status that separates installing from downloading.
    /// </summary>
    public enum DocsetStatus
    {
        Available,
        Downloading,
        Installing,
        Installed
    }
}
