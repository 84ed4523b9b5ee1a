/*
 * Tree node for one entry type within a docset, such as all methods. Its caption is the pluralized
 * type name followed by the entry count, and its icon id is built from the type name. Expanding it
 * replaces its children with one ContentNode per entry of that type fetched from the docset.
 */
using System.Linq;
using Velocity.Shared.Framework;
using Velocity.Shared.Models;

namespace Velocity.Shared.ViewModels
{
    public class ContentTypeNode : TreeNodeViewModelBase
    {
        private readonly IMainViewModel _mvm;
        private readonly Docset _docset;
        private readonly DocsetEntryType _entryType;

        public ContentTypeNode(IMainViewModel mvm, Docset docset, DocsetEntryType entryType) : base()
        {
            _mvm = mvm;
            _entryType = entryType;
            _docset = docset;
            ChildNodes = new SiObservableCollection<ITreeNodeViewModel>();
        }

        public override string Caption
        {
            // E.g. type "Property" with Count 12 gives "Properties (12)"; "Class" with 3 gives
            // "Classes (3)".
            get { return Pluralize(_entryType.EntryType) + string.Format(" ({0})", _entryType.Count); }
        }

        public override string ImageId
        {
            // Prefixes the raw, unpluralized type name, e.g. "DashTypeIcon:Method".
            get { return "DashTypeIcon:" + _entryType.EntryType; }
        }

        public int Count
        {
            get { return _entryType.Count; }
        }

        public override bool HasChildren
        {
            get { return Count > 0; }
        }

        public override void Expand()
        {
            // ReplaceAll swaps in the full set of entries, so expanding again rebuilds the
            // children rather than appending.
            ChildNodes.ReplaceAll(_docset.GetEntriesForType(_entryType)
                .Select(a => new ContentNode(_mvm, this, a)));
        }

        /// <summary>
        /// Only the last character is checked: a trailing 's' adds "es", a trailing 'y' becomes
        /// "ies", anything else adds "s". The name must be non-empty, since indexing Length - 1 on
        /// an empty string throws.
        /// </summary>
        private static string Pluralize(string name)
        {
            switch (name[name.Length - 1])
            {
                case 's':
                    return name + "es";
                case 'y':
                    return name.Substring(0, name.Length - 1) + "ies";
            }

            return name + "s";
        }
    }
}
