/*
 * Presents one docset row on the manage-docsets screen, reading name, icon and keyword from the
 * docset and the enabled flag from its profile entry. Setting Enabled does not write the flag
 * itself but asks the parent ManageDocsetsViewModel to change it by profile entry key.
 */
using Velocity.Shared.Framework;
using Velocity.Shared.Models;

namespace Velocity.Shared.ViewModels
{
    public class ManageDocsetsEntryViewModel
        : NotifyPropertyChangedBase
    {
        private readonly ManageDocsetsViewModel _vm;
        private readonly Docset _docset;
        private readonly DocsetProfileEntry _profileEntry;

        public ManageDocsetsEntryViewModel(ManageDocsetsViewModel vm, Docset docset,
            DocsetProfileEntry profileEntry)
        {
            _docset = docset;
            _profileEntry = profileEntry;
            _vm = vm;
        }

        public int Key { get { return _docset.Key; } }
        public string Title { get { return _docset.Name; } }
        public string ImageId { get { return _docset.IconId; } }
        public string Keyword { get { return _docset.Keyword; } }

        public bool Enabled
        {
            get { return _profileEntry.Enabled; }
            // Setting the current value does nothing; otherwise the change goes to the parent view
            // model, and the getter reflects it only once the profile entry is updated.
            set
            {
                if (_profileEntry.Enabled == value) { return; }
                _vm.ModifyEnabled(_profileEntry.Key, value);
            }
        }
    }
}
