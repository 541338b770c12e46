using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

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
        /// Replaces the contents with <paramref name="items"/>, notifying once.
        /// </summary>
        public void ClearAndAddRange(IEnumerable<T> items)
        {
            deferNotifications = true;
            try
            {
                Clear();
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
