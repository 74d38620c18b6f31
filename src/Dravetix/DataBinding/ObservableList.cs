/*
 * Extends Collection<T> through its protected hooks, so that Add, Insert, Remove, RemoveAt, the
 * indexer's setter and Clear each run the base change first. Each then raises CollectionChanged
 * with one-item lists of the new or old item, or Reset with no items for Clear.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Dravetix.DataBinding
{
    /// <summary>
    /// A list that raises CollectionChanged when items are added, removed, replaced or cleared.
    /// </summary>
    public class ObservableList<T> : Collection<T>
    {
        public event Action<object, NotifyCollectionChangedEventArgs> CollectionChanged;

        private void Raise(NotifyCollectionChangedAction action, IList<T> newItems, IList<T> oldItems)
        {
            var handler = CollectionChanged;

            if (handler != null)
                handler(this, new NotifyCollectionChangedEventArgs(action, (System.Collections.IList)newItems, (System.Collections.IList)oldItems));
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            Raise(NotifyCollectionChangedAction.Add, new List<T> { item }, null);
        }

        protected override void RemoveItem(int index)
        {
            // Read before the base removal, while the index still points at the item, so that the
            // event can carry the removed item.
            T old = this[index];
            base.RemoveItem(index);
            Raise(NotifyCollectionChangedAction.Remove, null, new List<T> { old });
        }

        protected override void SetItem(int index, T item)
        {
            T old = this[index];
            base.SetItem(index, item);
            Raise(NotifyCollectionChangedAction.Replace, new List<T> { item }, new List<T> { old });
        }

        protected override void ClearItems()
        {
            // Raised after clearing and with no items, even when the list was already empty.
            base.ClearItems();
            Raise(NotifyCollectionChangedAction.Reset, null, null);
        }
    }
}
