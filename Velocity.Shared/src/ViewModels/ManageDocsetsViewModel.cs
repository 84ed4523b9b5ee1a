/*
 * Presents the docset list for reordering, enabling and deletion, and mirrors each change into the
 * docsets manager. Initialize builds Docsets and connects an adapter that fills it from the
 * manager's AllDocsets. The adapter is reset whenever that property changes, and raises list and
 * button-state notices after each batch. Selection drives the Enabled properties, and the Move and
 * Delete commands act on the selected entry, so Initialize must run first.
 */
using Velocity.Shared.Framework;
using Velocity.Shared.Framework.Reactive;
using Velocity.Shared.Models;
using Velocity.Shared.Services;
using Serilog;
using Nito.AsyncEx;
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

namespace Velocity.Shared.ViewModels
{
    public class ManageDocsetsViewModel : NotifyPropertyChangedBase, IViewModel
    {
        private readonly IDocsetsManager _docsetsManager;
        /// <summary>
        /// Completed by Initialize so callers can await Initialized; SetResult succeeds only once,
        /// so Initialize is meant to run a single time.
        /// </summary>
        private readonly TaskCompletionSource<bool> _tcsInitialized = new TaskCompletionSource<bool>();

        public ManageDocsetsViewModel(IDocsetsManager docsetsManager)
        {
            _docsetsManager = docsetsManager;
        }

        public void Initialize()
        {
            Docsets = new SiObservableCollection<ManageDocsetsEntryViewModel>();
            var adapter = new ManageDocsetsEntriesAdapter(this, _docsetsManager, Docsets);
            // The reset subscription below observes on the synchronization context that is current
            // during this call, so Initialize belongs on the thread that owns the bound
            // collection.
            adapter.Connect(_docsetsManager.AllDocsets);

            // Arrange for events to propagate from the adapter
            adapter.WhenEndUpdate.Subscribe(a => OnWhenEndUpdate());

            // Keep the _Docsets list refreshed
            _docsetsManager.WatchProperty(a => a.AllDocsets).ObserveOn(System.Threading.SynchronizationContext.Current).Subscribe(adapter.ForceReset);

            // Initial selection
            if (Docsets.Count > 0)
                Selection = Docsets[0];

            _tcsInitialized.SetResult(true);
        }
        /// <summary>
        /// After a batch, any entry may have become first or last, so every button state is
        /// re-raised along with the list.
        /// </summary>
        void OnWhenEndUpdate()
        {
            FirePropertyChanged("Docsets");
            FirePropertyChanged("MoveUpEnabled");
            FirePropertyChanged("MoveDownEnabled");
            FirePropertyChanged("DeleteEnabled");
        }

        public Task Initialized { get { return _tcsInitialized.Task; } }

        public SiObservableCollection<ManageDocsetsEntryViewModel> Docsets { get; private set; }

        ManageDocsetsEntryViewModel _selection;
        public ManageDocsetsEntryViewModel Selection
        {
            get { return _selection; }
            set
            {
                // Move availability depends on where the selection sits, so both states are
                // re-raised on each change.
                SetProperty(ref _selection, "Selection", value);
                FirePropertyChanged("MoveUpEnabled");
                FirePropertyChanged("MoveDownEnabled");
            }
        }

        public bool DeleteEnabled { get { return _selection != null; } }

        async public void Delete()
        {
            using (AppLog.ActionScope("ManageDocsets", "Delete", _selection.Title))
            {
                // Read before the selection may move below, because afterwards _selection refers
                // to a different entry.
                int key = _selection.Key;

                // If the last one is being deleted, need to change the selection first
                if (Docsets.IndexOf(_selection) == Docsets.Count - 1 && Docsets.Count > 1)
                    Selection = Docsets[Docsets.Count - 2];

                // Example: with three entries and the third selected, the selection moves to the
                // second before removal; with a single entry the selection is left as it is.
                await _docsetsManager.RemoveDocsetAsync(key);
            }
        }

        public bool MoveUpEnabled { get { return _selection != null && Docsets.IndexOf(_selection) > 0; } }

        public void MoveUp()
        {
            using (AppLog.ActionScope("ManageDocsets", "Move Up", _selection.Title))
            {
                // Example: an entry at index 2 goes to index 1 in both the view list and the
                // manager's profile order, which keeps the two aligned; MoveUpEnabled rules out
                // index 0.
                int oldIndex = Docsets.IndexOf(_selection);
                Docsets.Move(oldIndex, oldIndex-1);
                _docsetsManager.ChangeProfileDocsetOrder(oldIndex, oldIndex-1);
            }
        }

        public bool MoveDownEnabled { get { return _selection != null && Docsets.IndexOf(_selection) < Docsets.Count - 1; } }

        public void MoveDown()
        {
            using (AppLog.ActionScope("ManageDocsets", "Move Down", _selection.Title))
            {
                // The mirror of MoveUp; MoveDownEnabled keeps oldIndex+1 inside the list.
                int oldIndex = Docsets.IndexOf(_selection);
                Docsets.Move(oldIndex, oldIndex+1);
                _docsetsManager.ChangeProfileDocsetOrder(oldIndex, oldIndex+1);
            }
        }

        public void NotifyEntryChanged()
        {
            _docsetsManager.NotifyProfileChanged();
        }

        public void ModifyEnabled(int key, bool enabled)
        {
            // Stores the flag for the docset with this key, then sends the same profile notice as
            // NotifyEntryChanged.
            _docsetsManager.SetDocsetEnabled(key, enabled);
            _docsetsManager.NotifyProfileChanged();
        }
    }
}
