namespace Velocity.Shared.Framework
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;

    /// <summary>
    /// Enhanced version of <see cref="ObservableCollection{T}" />.
    /// </summary>
    /// <typeparam name="T">The type of item held by the collection.</typeparam>
    public class SiObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Adds ReplaceAll on top of ObservableCollection.
        /// </summary>
        public SiObservableCollection()
        {
        }

        public SiObservableCollection(List<T> list)
            : base(list)
        {
        }

        public SiObservableCollection(IEnumerable<T> collection)
            : base(collection)
        {
        }

        /// <summary>
        /// Replaces all items in the collection with the given sequence and issues a
        /// <see cref="INotifyCollectionChanged.CollectionChanged" /> notification with action <see
        /// cref="System.Collections.Specialized.NotifyCollectionChangedAction.Reset" />.
        /// </summary>
        public void ReplaceAll(IEnumerable<T> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            // If we directly implement this method, CheckReentrancy will be called only once, and
            // the property change events will be only issued once.
            CheckReentrancy();
            using (BlockReentrancy())
            {
                Items.Clear();
                foreach (var item in items)
                {
                    Items.Add(item);
                }

                // These names match those ObservableCollection raises, so bindings on Count and
                // the indexer refresh.
                OnPropertyChanged(new PropertyChangedEventArgs("Count"));
                OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Reset));
            }
        }
    }
}
