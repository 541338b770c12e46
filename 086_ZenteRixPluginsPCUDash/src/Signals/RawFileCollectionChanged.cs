using System.Collections.Specialized;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.PCUDash.Signals
{
    /// <summary>
    /// Signal that carries the collection-change arguments of a raw file collection to subscribers
    /// on the signal bus.
    /// </summary>
    public class RawFileCollectionChanged : SignalBase<NotifyCollectionChangedEventArgs>
    {
        public RawFileCollectionChanged(NotifyCollectionChangedEventArgs data) : base(data)
        {
        }
    }
}
