/*
 * Tree node for one docset: its caption and icon come from the docset, clicking opens the docset's
 * default URL, and expanding fills it with one ContentTypeNode per entry type the docset lists.
 */
using System.Linq;
using Velocity.Shared.Framework;
using Velocity.Shared.Models;

namespace Velocity.Shared.ViewModels
{
    public class DocsetNode : TreeNodeViewModelBase
    {
        private readonly IMainViewModel _mvm;
        private readonly Docset _docset;

        public DocsetNode(IMainViewModel mvm, Docset docset) : base()
        {
            this._mvm = mvm;
            this._docset = docset;
            this.ChildNodes = new SiObservableCollection<ITreeNodeViewModel>();
        }

        public override string Caption
        {
            get { return _docset.Name; }
        }

        public override string ImageId
        {
            get { return _docset.IconId; }
        }

        public string Url
        {
            get { return _docset.GetDefaultUrl(); }
        }

        public override bool HasChildren
        {
            // A docset without entry type information (EntryTypes null) shows as a leaf and cannot
            // be expanded.
            get { return _docset.EntryTypes != null; }
        }

        public override void Expand()
        {
            // Guards the Select below, which would fail on a null EntryTypes.
            if (!HasChildren) { return; }

            this.ChildNodes.ReplaceAll(
                _docset.EntryTypes
                    .Select(entryType => new ContentTypeNode(_mvm, _docset, entryType)));
        }

        public override void Click()
        {
            this._mvm.OpenUrl(this.Url);
        }
    }
}
