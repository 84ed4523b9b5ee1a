/*
 * Root of the content tree: it starts with an empty child collection, has an empty caption and
 * always reports having children.
 */
using Velocity.Shared.Framework;

namespace Velocity.Shared.ViewModels
{
    public class ContentTree : TreeNodeViewModelBase
    {
        public ContentTree() : base()
        {
            this.ChildNodes = new SiObservableCollection<ITreeNodeViewModel>();
        }

        public override string Caption
        {
            get { return ""; }
        }

        public override bool HasChildren
        {
            get { return true; }
        }
    }
}
