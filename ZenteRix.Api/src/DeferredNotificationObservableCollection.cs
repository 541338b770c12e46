using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace ZenteRix.Api
{
    /// <summary>
    /// An observable collection whose bulk changes raise one Reset notification instead of one a item.
    /// </summary>
    public class DeferredNotificationObservableCollection<T> : ObservableCollection<T>, IDeferredNotificationObservableCollection<T>
    {
        private bool deferNotifications;

        public DeferredNotificationObservableCollection()
        {
        }

        public DeferredNotificationObservableCollection(IEnumerable<T> items)
            : base(items)
        {
        }

        /// <summary>
        /// Inserts the item before the first item that sorts after it.
        /// </summary>
        public void AddSorted(T item, IComparer<T> comparer)
        {
            var index = 0;
            while (index < Count && comparer.Compare(this[index], item) <= 0)
            {
                index++;
            }

            Insert(index, item);
        }

        /// <summary>
        /// Removes every item, notifying once.
        /// </summary>
        public void ClearRange()
        {
            ClearAndAddRange(new T[0]);
        }

        /// <summary>
        /// Removes the items at the indices, notifying once.
        /// </summary>
        public void ClearRange(IEnumerable<int> indices)
        {
            var removed = new HashSet<int>(indices);
            ClearAndAddRange(this.Where((_, index) => !removed.Contains(index)).ToList());
        }

        /// <summary>
        /// Replaces the old item with the new one where it is, or adds the new one when the old is not held.
        /// </summary>
        public void ReplaceOrAddItem(T oldItem, T newItem)
        {
            var index = IndexOf(oldItem);
            if (index >= 0)
            {
                this[index] = newItem;
            }
            else
            {
                Add(newItem);
            }
        }

        /// <summary>
        /// Inserts the item at the index, or adds it at the end when the index is past the end.
        /// </summary>
        public void InsertOrAdd(int index, T item)
        {
            if (index >= 0 && index < Count)
            {
                Insert(index, item);
            }
            else
            {
                Add(item);
            }
        }

        /// <summary>
        /// Adds the items at the end, notifying once.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            AddItems(items, false);
        }

        /// <summary>
        /// Replaces the contents with <paramref name="items"/>, notifying once.
        /// </summary>
        public void ClearAndAddRange(IEnumerable<T> items)
        {
            AddItems(items, true);
        }

        private void AddItems(IEnumerable<T> items, bool clearFirst)
        {
            deferNotifications = true;
            try
            {
                if (clearFirst)
                {
                    Clear();
                }

                foreach (var item in items)
                {
                    Add(item);
                }
            }
            finally
            {
                deferNotifications = false;
            }

            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!deferNotifications)
            {
                base.OnCollectionChanged(e);
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (!deferNotifications)
            {
                base.OnPropertyChanged(e);
            }
        }
    }
}
