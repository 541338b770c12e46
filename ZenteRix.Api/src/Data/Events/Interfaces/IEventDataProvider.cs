using System;
using System.Collections.Generic;
using SELNEVO.Core;

namespace ZenteRix.Api.Data.Events.Interfaces
{
    /// <summary>
    /// The events of the loaded composite sessions, in time order, and the news of new ones.
    /// </summary>
    public interface IEventDataProvider
    {
        event EventHandler<SessionEventDataArgs> SessionEventDataUpdated;

        IEnumerable<SessionEventItem> GetSortedEventDataForCompositeSession(CompositeSessionKey compositeSessionKey);
    }
}
