/*
 * Gives tree node view models default behavior: no image, no children, and no-op Expand and Click,
 * with Caption left to subclasses. Collapse clears ChildNodes, which subclasses assign through the
 * protected setter and must set before Collapse is called.
 */
using Velocity.Shared.Framework;

namespace Velocity.Shared.ViewModels
{
    public abstract class TreeNodeViewModelBase : ITreeNodeViewModel
    {
        public abstract string Caption { get; }

        public virtual string ImageId
        {
            get { return null; }
        }

        public virtual bool HasChildren
        {
            get { return false; }
        }

        public virtual void Collapse()
        {
            ChildNodes.Clear();
        }

        public virtual void Expand()
        {
        }

        public virtual void Click()
        {
        }

        public SiObservableCollection<ITreeNodeViewModel> ChildNodes { get; protected set; }
    }
}
