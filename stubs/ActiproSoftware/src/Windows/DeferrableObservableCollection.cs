// Stand-in for ActiproSoftware.Windows.DeferrableObservableCollection<T> (Actipro WPF controls): an observable collection that adds ranges with one notification.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace ActiproSoftware.Windows
{
    /// <summary>
    /// Observable collection whose range operations raise a single reset notification instead of
    /// one notification per item.
    /// </summary>
    public class DeferrableObservableCollection<T> : ObservableCollection<T>
    {
        public void AddRange(IEnumerable<T> items)
        {
            CheckReentrancy();
            foreach (T item in items)
            {
                Items.Add(item);
            }

            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
