/*
 * Keeps a bindable list of ManageDocsetsEntryViewModel in step with a changing collection of
 * docsets. The base class turns source changes into calls to the Insert, Remove, Set and Clear
 * overrides here, each applied at the same index in the target list, and Create builds the view
 * model for each new docset. Every EndUpdate is published through WhenEndUpdate so listeners can
 * react once a batch of changes has been applied.
 */
using System.Reactive;
using System.Reactive.Subjects;
using Velocity.Shared.Framework;
using Velocity.Shared.Framework.Reactive;
using Velocity.Shared.Models;
using Velocity.Shared.Services;

namespace Velocity.Shared.ViewModels
{
    public class ManageDocsetsEntriesAdapter : TransformCollectionChangedAdapterBase<Docset, ManageDocsetsEntryViewModel>
    {
        private readonly ManageDocsetsViewModel _vm;
        private readonly IDocsetsManager _docsetsManager;
        private readonly SiObservableCollection<ManageDocsetsEntryViewModel> _items;
        /// <summary>
        /// Emits one Unit per EndUpdate call.
        /// </summary>
        private readonly Subject<Unit> _whenEndUpdate = new Subject<Unit>();

        public ManageDocsetsEntriesAdapter(ManageDocsetsViewModel vm, IDocsetsManager docsetsManager,
            SiObservableCollection<ManageDocsetsEntryViewModel> items)
        {
            _vm = vm;
            _docsetsManager = docsetsManager;
            _items = items;
        }

        protected override void BeginUpdate()
        {
        }

        /// <summary>
        /// Index positions match the source collection, so the target list must start in step with
        /// it.
        /// </summary>
        protected override void Insert(int index, ManageDocsetsEntryViewModel item)
        {
            _items.Insert(index, item);
        }

        protected override void Remove(int index, ManageDocsetsEntryViewModel item)
        {
            // Removal goes by index only; the item argument is not used.
            _items.RemoveAt(index);
        }

        protected override void Set(int index, ManageDocsetsEntryViewModel item)
        {
            _items[index] = item;
        }

        protected override void Clear()
        {
            _items.Clear();
        }

        protected override void EndUpdate()
        {
            _whenEndUpdate.OnNext(Unit.Default);
        }

        public ISubject<Unit> WhenEndUpdate
        {
            get { return _whenEndUpdate; }
        }

        protected override ManageDocsetsEntryViewModel Create(Docset source)
        {
            // Pairs the docset with the active profile's entry for the same key, which later
            // drives the Enabled flag.
            return new ManageDocsetsEntryViewModel(_vm, source, _docsetsManager.ActiveProfile.GetEntryByKey(source.Key));
        }
    }
}
