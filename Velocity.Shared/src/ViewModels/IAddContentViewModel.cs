namespace Velocity.Shared.ViewModels
{
    /// <summary>
    /// The content shown for the docset source picked in the Add / Download gallery.
    /// </summary>
    public interface IAddContentViewModel : IViewModel
    {
    }
}
