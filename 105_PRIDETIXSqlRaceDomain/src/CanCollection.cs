using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Common.Events;
using PRIDETIX.SqlRace.Domain.Events;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Repositories.CAN;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// The CAN frames of a session, read from and written to the session's CAN data repository.
    /// </summary>
    public class CanCollection : IDisposable
    {
        private readonly ICanDataRepository repository;
        private readonly ISessionContext sessionContext;
        private readonly IEventAggregator eventAggregator;

        internal CanCollection(ICanDataRepository repository, ISessionContext sessionContext, IEventAggregator eventAggregator)
        {
            this.repository = repository;
            this.sessionContext = sessionContext;
            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Raised with the frames of each batch added.
        /// </summary>
        internal event EventHandler<ItemCanArgs> CanDataAdded;

        /// <summary>
        /// Stores a frame, publishes it for remote subscribers and raises CanDataAdded.
        /// </summary>
        public bool Add(ushort busId, CanInstance item)
        {
            // A null frame throws before the session id is set or anything is stored.
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            // The frame is stamped with this session's id before storing, so the stored and the
            // published frame both carry it.
            item.SessionId = sessionContext.SessionId;
            bool added = repository.Add(busId, item);
            // When the repository does not take the frame, nothing is published and no event is
            // raised.
            if (!added)
            {
                return false;
            }

            // Publishing is skipped when no event aggregator was given, but CanDataAdded is still
            // raised.
            eventAggregator?.GetEvent<EntityAddedEvent<KeyValuePair<SessionIndexer, CanInstance>>>()
                .Publish(new KeyValuePair<SessionIndexer, CanInstance>(new SessionIndexer(sessionContext), item));
            // The single frame goes out as a one-element batch, the same shape that
            // AddNoRepository raises.
            CanDataAdded?.Invoke(this, new ItemCanArgs(sessionContext.SessionKey, new[] { item }));
            return true;
        }

        public IList<CanInstance> GetCanData(ushort busId, uint canId, long startTime, long endTime)
        {
            return repository.GetCanData(busId, canId, startTime, endTime);
        }

        public IList<CanInstance> GetCanData(ushort busId, long startTime, long endTime)
        {
            return repository.GetCanData(busId, startTime, endTime);
        }

        public IList<CanInstance> GetCanData(long startTime, long endTime)
        {
            return repository.GetCanData(startTime, endTime);
        }

        public IList<CanInstance> GetCanDataSamples(ushort busId, long startTime, int numberOfSamples, StepDirection direction)
        {
            return repository.GetCanDataSamples(busId, startTime, numberOfSamples, direction);
        }

        public void Remove(CanInstance item)
        {
            // The removal is published after the repository call returns. No local event is raised
            // for removals.
            repository.Remove(item);
            eventAggregator?.GetEvent<EntityRemovedEvent<KeyValuePair<SessionIndexer, CanInstance>>>()
                .Publish(new KeyValuePair<SessionIndexer, CanInstance>(new SessionIndexer(sessionContext), item));
        }

        /// <summary>
        /// Frames a server has already stored (remote sessions): only CanDataAdded is raised.
        /// </summary>
        internal void AddNoRepository(IEnumerable<CanInstance> items)
        {
            // The items are copied so the sequence is enumerated once. An empty batch raises no
            // event.
            var list = new List<CanInstance>(items);
            if (list.Count > 0)
            {
                CanDataAdded?.Invoke(this, new ItemCanArgs(sessionContext.SessionKey, list));
            }
        }

        public void Dispose()
        {
            // Disposing the collection disposes the repository it was given.
            repository.Dispose();
        }
    }
}
