using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace ZenteRix.Api
{
    /// <summary>
    /// A list that tells when its items change, so that a view bound to it follows.
    /// </summary>
    public interface INotifyingCollection<T> : IList<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
    }
}
