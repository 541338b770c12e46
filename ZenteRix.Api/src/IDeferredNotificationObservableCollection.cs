using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace ZenteRix.Api
{
    /// <summary>
    /// An observable list whose bulk changes notify once.
    /// </summary>
    public interface IDeferredNotificationObservableCollection<T> : IList<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        void ClearAndAddRange(IEnumerable<T> items);

        /// <summary>
        /// Adds the items at the end, notifying once.
        /// </summary>
        void AddRange(IEnumerable<T> items);
    }
}
