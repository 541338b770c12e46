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

        /// <summary>
        /// Raised once the events of a session were read and sorted.
        /// </summary>
        event EventHandler<SessionEventDataArgs> SessionEventDataProcessed;

        IEnumerable<SessionEventItem> GetSortedEventDataForCompositeSession(CompositeSessionKey compositeSessionKey);
    }
}
