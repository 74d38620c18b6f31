/*
 * Wraps a Dictionary so that each change made through it is reported on CollectionChanged. Adds,
 * removals and replacements carry the affected key-value pairs as one-element arrays, and Clear
 * reports Reset with no items. Reads, lookups, copying and enumeration pass straight to the inner
 * dictionary and raise nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Dravetix.DataBinding
{
    /// <summary>
    /// The kind of change: as raised here, Add carries only new items, Remove only old items,
    /// Replace carries both, and Reset carries neither.
    /// </summary>
    public enum NotifyCollectionChangedAction
    {
        Add,
        Remove,
        Replace,
        Reset
    }

    public class NotifyCollectionChangedEventArgs : EventArgs
    {
        public NotifyCollectionChangedAction Action { get; private set; }
        public IList NewItems { get; private set; }
        public IList OldItems { get; private set; }

        public NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, IList newItems, IList oldItems)
        {
            Action = action;
            NewItems = newItems;
            OldItems = oldItems;
        }
    }

    /// <summary>
    /// A dictionary that raises CollectionChanged with the added, removed or replaced pairs.
    /// </summary>
    public class ObservableDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>();

        public event Action<object, NotifyCollectionChangedEventArgs> CollectionChanged;

        private void Raise(NotifyCollectionChangedAction action, IList newItems, IList oldItems)
        {
            var handler = CollectionChanged;

            if (handler != null)
                handler(this, new NotifyCollectionChangedEventArgs(action, newItems, oldItems));
        }

        public TValue this[TKey key]
        {
            get { return dictionary[key]; }
            set
            {
                TValue old;
                // A key that is already present raises Replace, with the new pair as NewItems and
                // the previous pair as OldItems; a missing key goes through Add and raises Add
                // instead.
                if (dictionary.TryGetValue(key, out old))
                {
                    dictionary[key] = value;
                    Raise(NotifyCollectionChangedAction.Replace,
                        new[] { new KeyValuePair<TKey, TValue>(key, value) },
                        new[] { new KeyValuePair<TKey, TValue>(key, old) });
                }
                else
                {
                    Add(key, value);
                }
            }
        }

        public ICollection<TKey> Keys { get { return dictionary.Keys; } }
        public ICollection<TValue> Values { get { return dictionary.Values; } }
        public int Count { get { return dictionary.Count; } }
        public bool IsReadOnly { get { return false; } }

        public void Add(TKey key, TValue value)
        {
            // Dictionary.Add throws on an existing key before anything is raised, so a failed add
            // sends no event.
            dictionary.Add(key, value);
            Raise(NotifyCollectionChangedAction.Add, new[] { new KeyValuePair<TKey, TValue>(key, value) }, null);
        }

        public void Add(KeyValuePair<TKey, TValue> item) { Add(item.Key, item.Value); }

        public bool Remove(TKey key)
        {
            TValue old;
            // A missing key returns false without raising; the old value is read first so that the
            // Remove event can carry it.
            if (!dictionary.TryGetValue(key, out old))
                return false;

            dictionary.Remove(key);
            Raise(NotifyCollectionChangedAction.Remove, null, new[] { new KeyValuePair<TKey, TValue>(key, old) });
            return true;
        }

        /// <summary>
        /// Removes by key alone, so the pair's value is not compared: a pair with key k and any
        /// value removes k's entry.
        /// </summary>
        public bool Remove(KeyValuePair<TKey, TValue> item) { return Remove(item.Key); }

        public void Clear()
        {
            dictionary.Clear();
            // Reset carries no OldItems, so listeners can't learn from the event what was cleared;
            // clearing an empty dictionary still raises it.
            Raise(NotifyCollectionChangedAction.Reset, null, null);
        }

        public bool ContainsKey(TKey key) { return dictionary.ContainsKey(key); }
        public bool Contains(KeyValuePair<TKey, TValue> item) { return ((ICollection<KeyValuePair<TKey, TValue>>)dictionary).Contains(item); }
        public bool TryGetValue(TKey key, out TValue value) { return dictionary.TryGetValue(key, out value); }
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) { ((ICollection<KeyValuePair<TKey, TValue>>)dictionary).CopyTo(array, arrayIndex); }
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() { return dictionary.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return dictionary.GetEnumerator(); }
    }
}
