using System;
using SELNEVO.Core;

namespace ZenteRix.Api.Data.Events.Interfaces
{
    /// <summary>
    /// The filtered events of a composite session changed (its events were processed or updated).
    /// </summary>
    public sealed class FilteredEventsAvailableEventArgs : EventArgs
    {
        public FilteredEventsAvailableEventArgs(CompositeSessionKey compositeSessionKey)
        {
            CompositeSessionKey = compositeSessionKey;
        }

        public CompositeSessionKey CompositeSessionKey { get; }
    }
}
