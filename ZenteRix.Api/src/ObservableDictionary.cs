using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace ZenteRix.Api
{
    /// <summary>
    /// A dictionary that tells of additions, replacements and removals.
    /// </summary>
    public class ObservableDictionary<TKey, TValue> : IDictionary<TKey, TValue>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        private readonly Dictionary<TKey, TValue> items = new Dictionary<TKey, TValue>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public int Count => items.Count;

        public bool IsReadOnly => false;

        public ICollection<TKey> Keys => items.Keys;

        public ICollection<TValue> Values => items.Values;

        public TValue this[TKey key]
        {
            get => items[key];
            set
            {
                // An existing key raises Replace with both the new and the old pair. A new key
                // goes through Add and raises Add.
                if (items.TryGetValue(key, out var old))
                {
                    items[key] = value;
                    Changed(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace,
                        new KeyValuePair<TKey, TValue>(key, value), new KeyValuePair<TKey, TValue>(key, old)));
                }
                else
                {
                    Add(key, value);
                }
            }
        }

        /// <summary>
        /// Sets each key of the range to its value, adding the keys not held yet.
        /// </summary>
        public void AddOrUpdateRange(IDictionary<TKey, TValue> range)
        {
            // Each pair raises its own notification; none are batched. A duplicate key within
            // range cannot occur, since range is a dictionary.
            foreach (var pair in range)
            {
                this[pair.Key] = pair.Value;
            }
        }

        public void Add(TKey key, TValue value)
        {
            // A duplicate key throws here, before any event is raised.
            items.Add(key, value);
            Changed(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new KeyValuePair<TKey, TValue>(key, value)));
        }

        public void Add(KeyValuePair<TKey, TValue> item) => Add(item.Key, item.Value);

        public bool Remove(TKey key)
        {
            // A key that is not held returns false and raises nothing.
            if (!items.TryGetValue(key, out var value))
            {
                return false;
            }

            items.Remove(key);
            Changed(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new KeyValuePair<TKey, TValue>(key, value)));
            return true;
        }

        /// <summary>
        /// Removes only when both the key and the value match, using the default equality for both
        /// types.
        /// </summary>
        public bool Remove(KeyValuePair<TKey, TValue> item) => ((ICollection<KeyValuePair<TKey, TValue>>)items).Contains(item) && Remove(item.Key);

        public void Clear()
        {
            items.Clear();
            // Reset carries no items, so listeners must reread the whole dictionary. It is raised
            // even when the dictionary was already empty.
            Changed(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public bool ContainsKey(TKey key) => items.ContainsKey(key);

        public bool Contains(KeyValuePair<TKey, TValue> item) => ((ICollection<KeyValuePair<TKey, TValue>>)items).Contains(item);

        public bool TryGetValue(TKey key, [MaybeNullWhen(false)] out TValue value) => items.TryGetValue(key, out value);

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) => ((ICollection<KeyValuePair<TKey, TValue>>)items).CopyTo(array, arrayIndex);

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private void Changed(NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
            // "Item[]" is the property name that bindings watch for indexer changes. Count is
            // announced even on a Replace, where it does not change.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
        }
    }
}
