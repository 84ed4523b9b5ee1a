using Velocity.Shared.Framework;

namespace Velocity.Shared.ViewModels
{
    /// <summary>
    /// Provides an abstraction for both the <see cref="ManageDocsetsViewModel"/>
    /// and <see cref="AddDocsetsViewModel"/> viewmodels so that a common view can
    /// be used to display these.
    /// </summary>
    public interface ITreeNodeViewModel
    {
        /// <summary>
        /// Text shown for the node in the shared tree view.
        /// </summary>
        string Caption { get; }
        string ImageId { get; }
        /// <summary>
        /// Lets the view show an expander before any children are loaded.
        /// </summary>
        bool HasChildren { get; }

        void Collapse();
        void Expand();
        void Click();

        /// <summary>
        /// Filled as the node expands; the view binds to it directly.
        /// </summary>
        SiObservableCollection<ITreeNodeViewModel> ChildNodes { get; }
    }
}
