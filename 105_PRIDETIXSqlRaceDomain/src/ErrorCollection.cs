using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Common.Events;
using PRIDETIX.SqlRace.Domain.Events;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// The error data found in a session so far. Errors are not written through this collection:
    /// they are worked out from the error parameters' data, and this collection announces them.
    /// </summary>
    public class ErrorCollection : IReadOnlyList<ErrorData>
    {
        private readonly object sync = new object();
        private readonly List<ErrorData> items = new List<ErrorData>();
        private readonly ISessionContext sessionContext;
        private readonly IEventAggregator eventAggregator;

        internal ErrorCollection(ISessionContext sessionContext, IEventAggregator eventAggregator)
        {
            this.sessionContext = sessionContext;
            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Raised with the errors of each batch added.
        /// </summary>
        internal event EventHandler<ItemErrorArgs> ErrorDataAdded;

        public int Count
        {
            get
            {
                lock (sync)
                {
                    return items.Count;
                }
            }
        }

        public ErrorData this[int index]
        {
            get
            {
                lock (sync)
                {
                    return items[index];
                }
            }
        }

        /// <summary>
        /// Adds errors found on this side, raises ErrorDataAdded and publishes each one so that
        /// remote subscribers of the session receive it.
        /// </summary>
        internal void RaiseAndPublishErrorDataEvent(IEnumerable<ErrorData> errors)
        {
            var added = AddItems(errors);
            if (added.Count == 0)
            {
                return;
            }

            if (eventAggregator != null)
            {
                var indexer = new SessionIndexer(sessionContext);
                foreach (var error in added)
                {
                    eventAggregator.GetEvent<EntityAddedEvent<KeyValuePair<SessionIndexer, ErrorData>>>()
                        .Publish(new KeyValuePair<SessionIndexer, ErrorData>(indexer, error));
                }
            }

            ErrorDataAdded?.Invoke(this, new ItemErrorArgs(sessionContext.SessionKey, added));
        }

        /// <summary>
        /// Adds errors that a server has already published (remote sessions) and raises
        /// ErrorDataAdded, without publishing them again.
        /// </summary>
        internal void AddNoRepository(IEnumerable<ErrorData> errors)
        {
            var added = AddItems(errors);
            if (added.Count > 0)
            {
                ErrorDataAdded?.Invoke(this, new ItemErrorArgs(sessionContext.SessionKey, added));
            }
        }

        private List<ErrorData> AddItems(IEnumerable<ErrorData> errors)
        {
            var added = errors.Where(x => x != null).ToList();
            lock (sync)
            {
                foreach (var error in added)
                {
                    error.SessionId = sessionContext.SessionId;
                    items.Add(error);
                }
            }

            return added;
        }

        public IEnumerator<ErrorData> GetEnumerator()
        {
            lock (sync)
            {
                return items.ToList().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
