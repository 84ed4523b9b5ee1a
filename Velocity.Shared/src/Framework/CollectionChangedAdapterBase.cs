namespace Velocity.Shared.Framework
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;

    /// <summary>
    /// Provides an adapter which supports notified updates for a mapped, copied or filtered collection.
    /// </summary>
    /// <typeparam name="TSource">The collection type (viewmodel level).</typeparam>
    /// <typeparam name="TTarget">The target collection type (model level).</typeparam>
    public abstract class CollectionChangedAdapterBase<TSource, TTarget>
    {
        /// <summary>
        /// Attaches the specified source item in preparation to add a new item to the collection.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns>
        /// The item which is to be added to the collection, allowing the attach to apply a projection or a copy.
        /// </returns>
        protected abstract TTarget Attach(TSource source);

        /// <summary>
        /// Detaches the specified source in response to an item being removed from the collection.
        /// </summary>
        /// <param name="source">The source item.</param>
        protected abstract void Detach(TSource source);

        /// <summary>
        /// Gets the target item which was created for the specified source level item.
        /// </summary>
        /// <param name="source">The source item.</param>
        /// <returns></returns>
        protected abstract TTarget Get(TSource source);

        /// <summary>
        /// Drops every source-to-target mapping. A reset calls it after Clear.
        /// </summary>
        protected abstract void DetachAll();

        /// <summary>
        /// The event handlers and ForceReset call BeginUpdate and EndUpdate around each batch of
        /// edits, in pairs; Connect's first reset is not wrapped this way.
        /// </summary>
        protected abstract void BeginUpdate();

        protected abstract void Insert(int index, TTarget item);

        protected abstract void Remove(int index, TTarget item);

        protected abstract void Set(int index, TTarget item);

        protected abstract void Clear();

        protected abstract void EndUpdate();

        protected CollectionChangedAdapterBase()
        {
        }

        /// <summary>
        /// Connects the reactive items in the specified collection.
        /// </summary>
        /// <param name="sourceCollection">The source collection.</param>
        public virtual void Connect(IEnumerable<TSource> sourceCollection)
        {
            var dataSource = sourceCollection as INotifyCollectionChanged;
            if (dataSource != null)
            {
                dataSource.CollectionChanged += HandleCollectionChanged;
            }

            HandleResetAction(sourceCollection);
        }

        public void ForceReset(IEnumerable<TSource> items)
        {
            BeginUpdate();
            HandleResetAction(items);
            EndUpdate();
        }

        private void HandleCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            BeginUpdate();

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    HandleAddAction(e.NewStartingIndex, e.NewItems);
                    break;

                case NotifyCollectionChangedAction.Move:
                    HandleMoveAction(e.OldStartingIndex, e.OldItems, e.NewStartingIndex);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    HandleRemoveAction(e.OldStartingIndex, e.OldItems);
                    break;

                case NotifyCollectionChangedAction.Replace:
                    HandleReplaceAction(e.OldStartingIndex, e.OldItems, e.NewItems);
                    break;

                case NotifyCollectionChangedAction.Reset:
                    // A reset re-reads the whole sender, which must be the IEnumerable<TSource>
                    // itself.
                    HandleResetAction((IEnumerable<TSource>)sender);
                    break;

                default:
                    // An unknown action throws after BeginUpdate and before EndUpdate, leaving the
                    // update open.
                    throw new ArgumentOutOfRangeException();
            }

            EndUpdate();
        }

        private void HandleAddAction(int index, IList items)
        {
            for (int n = 0; n < items.Count; n++)
            {
                Insert(index + n, Attach((TSource)items[n]));
            }
        }

        /// <summary>
        /// Moves reuse the existing targets and never detach them.
        /// </summary>
        private void HandleMoveAction(int oldIndex, IList items, int newIndex)
        {
            for (int n = 0; n < items.Count; n++)
            {
                Remove(oldIndex + n, Get((TSource)items[n]));
            }

            // The new starting index is already the items' place in the final list, with them
            // removed first: moving 1 item from 0 to 2 inserts it at 2.
            for (int n = 0; n < items.Count; n++)
            {
                Insert(newIndex + n, Get((TSource)items[n]));
            }
        }

        private void HandleRemoveAction(int index, IList items)
        {
            for (int n = 0; n < items.Count; n++)
            {
                Remove(index + n, Get((TSource)items[n]));
                Detach((TSource)items[n]);
            }
        }

        /// <summary>
        /// Items present in both the old and new lists keep their targets. Only new items are
        /// attached, and only items that were removed are detached.
        /// </summary>
        private void HandleReplaceAction(int index, IList oldItems, IList newItems)
        {
            var oldSet = new HashSet<TSource>(oldItems.OfType<TSource>());

            oldSet.IntersectWith(newItems.OfType<TSource>());

            // Assumes the old and new lists have the same length; an extra new item is ignored.
            for (int n = 0; n < oldItems.Count; n++)
            {
                var newItem = ((TSource)newItems[n]);
                var newValue = oldSet.Contains(newItem) ? Get(newItem) : Attach(newItem);
                Set(index + n, newValue);

                var oldItem = ((TSource)oldItems[n]);
                if (!oldSet.Contains(oldItem))
                {
                    Detach(oldItem);
                }
            }
        }

        protected virtual void HandleResetAction(IEnumerable<TSource> items)
        {
            // Clears the target before detaching, so no target is left in place without its
            // mapping.
            Clear();
            DetachAll();

            var index = 0;
            foreach (TSource item in items)
            {
                Insert(index++, Attach(item));
            }
        }
    }

    /// <summary>
    /// Identity adapter: each source item is its own target and no mapping is kept.
    /// </summary>
    public abstract class CollectionChangedAdapterBase<T> : CollectionChangedAdapterBase<T, T>
    {
        protected override T Attach(T source)
        {
            return source;
        }

        protected override void Detach(T source)
        {
        }

        protected override T Get(T source)
        {
            return source;
        }

        protected override void DetachAll()
        {
        }
    }
}
