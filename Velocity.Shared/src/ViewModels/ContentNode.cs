/*
 * Leaf tree node for one docset entry, labelled with the entry's name and showing its parent type
 * node's icon. Clicking it asks the main view model to open the entry's absolute URL.
 */
using Velocity.Shared.Models;

namespace Velocity.Shared.ViewModels
{
    public class ContentNode : TreeNodeViewModelBase
    {
        private readonly IMainViewModel _mvm;
        private readonly ContentTypeNode _typeNode;
        private readonly DocsetEntry _entry;

        public ContentNode(IMainViewModel mvm, ContentTypeNode typeNode, DocsetEntry entry) : base()
        {
            _mvm = mvm;
            _typeNode = typeNode;
            _entry = entry;
        }

        public override string Caption
        {
            get { return _entry.Name; }
        }

        public override string ImageId
        {
            get { return _typeNode.ImageId; }
        }

        public override void Click()
        {
            _mvm.OpenUrl(_entry.GetAbsoluteUrl());
        }
    }
}
