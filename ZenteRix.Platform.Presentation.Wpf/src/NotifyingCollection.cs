using System.Collections.Generic;
using System.Collections.ObjectModel;
using ZenteRix.Api;

namespace ZenteRix.Platform.Presentation.Wpf
{
    /// <summary>
    /// Models that tell when items are added or removed; a <see cref="NotifyingViewModelsCollection{TModel,TViewModel}"/> follows them.
    /// </summary>
    public class NotifyingCollection<T> : ObservableCollection<T>, INotifyingCollection<T>
    {
        public NotifyingCollection()
        {
        }

        public NotifyingCollection(IEnumerable<T> items)
            : base(items)
        {
        }
    }
}
