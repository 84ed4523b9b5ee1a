namespace Velocity.Shared.Framework
{
    using System.Collections.Generic;
    using System.Linq;
    
    /// <summary>
    /// Provides an adapter which supports notified updates for a mapped, copied or filtered collection.
    /// </summary>
    /// <typeparam name="TSource">The source collection type (ViewModel level).</typeparam>
    /// <typeparam name="TTarget">The destination collection type (Model level).</typeparam>
    public abstract class TransformCollectionChangedAdapterBase<TSource, TTarget> : CollectionChangedAdapterBase<TSource, TTarget>
    {
        /// <summary>
        /// Maps each source item to the one target made for it, so duplicate or equal source items
        /// make Attach throw.
        /// </summary>
        private readonly Dictionary<TSource, TTarget> _items = new Dictionary<TSource, TTarget>();

        /// <summary>
        /// Creates the adapted object based on the <paramref name="source"/> and inserts it in to the collection.
        /// </summary>
        /// <param name="source">The source item being attached to the collection.</param>
        /// <returns></returns>
        protected abstract TTarget Create(TSource source);

        /// <summary>
        /// Destroy the adapted object.
        /// </summary>
        /// <param name="target">The target object which is being removed from the ViewModel collection.</param>
        protected virtual void Destroy(TTarget target)
        {
        }

        protected override TTarget Attach(TSource source)
        {
            var newItem = Create(source);
            _items.Add(source, newItem);
            return newItem;
        }

        protected sealed override void Detach(TSource source)
        {
            Destroy(_items[source]);
            _items.Remove(source);
        }

        protected sealed override TTarget Get(TSource source)
        {
            // Throws KeyNotFoundException for a source that was never attached; TryGet gives
            // default instead.
            return _items[source];
        }

        protected sealed override void DetachAll()
        {
            foreach (var target in _items.Values)
                Destroy(target);
            _items.Clear();
        }

        protected override void HandleResetAction(IEnumerable<TSource> items)
        {
            // Materialised once, because it is checked with Contains and also indexed.
            var list = (items as IList<TSource>) ?? items.ToList();
            var oldKeys = _items.Keys.ToList();
            var oldSet = new HashSet<TSource>(oldKeys);
            // oldSet now holds the items that survive the reset; their targets are reused rather
            // than created again.
            oldSet.IntersectWith(list);

            // Detach the old items
            Clear();

            // When nothing survives, everything is detached, and each target destroyed.
            if (oldSet.Count == 0)
            {
                DetachAll();
            }
            else
            {
                foreach (var item in oldKeys.Where(a => !oldSet.Contains(a)))
                {
                    Detach(item);
                }
            }

            for (int n = 0; n < list.Count; ++n)
            {
                var item = list[n];
                var value = oldSet.Contains(item) ? Get(item) : Attach(item);
                Insert(n, value);
            }
        }

        protected TTarget TryGet(TSource source)
        {
            TTarget target;
            _items.TryGetValue(source, out target);
            
            return target;
        }
    }
}
