/*
 * Keeps an in-memory list of session keys associated with one session, and mirrors every insert,
 * replacement, removal and clear to the session repository under the owning session's key. Inserts
 * and replacements also bump a metrics counter when one exists, and raise ItemAdded. The
 * Collection<Guid> base sends Add, Insert, indexer set, Remove and Clear through the overrides
 * here, so callers never reach the repository directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PRIDETIX.SqlRace.Common.Performance;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Repositories.Sessions;

namespace PRIDETIX.SqlRace.Domain.Collections
{
    public class AssociateCollection : Collection<Guid>
    {
        private readonly ISessionRepository repository;
        private readonly ISessionContext sessionContext;
        private readonly IMetricsCounter2 associatesCounter;

        internal AssociateCollection(ISessionRepository sessionRepository, Session session):
            this(sessionRepository, session, new List<Guid>())
        {
        }

        /// <summary>
        /// Wraps the given list rather than copying it, and seeds the counter with its size. The
        /// initial keys are not written to the repository.
        /// </summary>
        internal AssociateCollection(ISessionRepository sessionRepository, Session session, IList<Guid> associates) : 
            base(associates)
        {
            this.associatesCounter = session.Counters.SessionAssociates;
            this.associatesCounter.SetValue(associates.Count);
            this.repository = sessionRepository;
            this.sessionContext = session.SessionContext;
        }

        /// <summary>
        /// Summary-backed collections have no counter, so every counter update below is skipped for
        /// them.
        /// </summary>
        internal AssociateCollection(ISessionRepository sessionRepository, SessionSummary session, IList<Guid> associates) :
            base(associates)
        {
            this.associatesCounter = null;
            this.repository = sessionRepository;
            this.sessionContext = session.SessionContext;
        }

        public event EventHandler<ItemEventArgs> ItemAdded;

        /// <summary>
        /// A duplicate key throws before the list or the repository changes.
        /// </summary>
        protected override void InsertItem(int index, Guid newItem)
        {
            if (this.Contains(newItem))
            {
                throw new ArgumentException("Associates collection already contains session key");
            }
            base.InsertItem(index, newItem);
            AddAssociate(newItem);
        }

        protected override void SetItem(int index, Guid newItem)
        {
            // Writing the same key back does nothing: there is no repository call and no ItemAdded
            // event.
            if (this[index] == newItem)
            {
                return;
            }
            if (this.Contains(newItem))
            {
                throw new ArgumentException("Associates collection already contains session key");
            }
            // The old key's association is removed while that key is still at index, before the
            // base overwrites it.
            RemoveAssociation(index);
            base.SetItem(index, newItem);
            AddAssociate(newItem);
        }

        private void AddAssociate(Guid newItem)
        {
            if (this.associatesCounter != null)
            {
                this.associatesCounter.Increment();
            }
            this.repository.AddAssociation(this.sessionContext.SessionKey, newItem);
            OnItemAdded(newItem);
        }

        protected override void RemoveItem(int index)
        {
            // Must run before the base removal, because RemoveAssociation reads the key at index,
            // and that slot shifts once the item is gone.
            RemoveAssociation(index);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            if (this.associatesCounter != null)
            {
                this.associatesCounter.SetValue(0);
            }
            this.repository.ClearAssociations(this.sessionContext.SessionKey);
            base.ClearItems();
        }

        private void RemoveAssociation(int index)
        {
            var sessionKeyToBeRemoved = this[index];
            this.repository.RemoveAssociation(this.sessionContext.SessionKey, sessionKeyToBeRemoved);
        }

        private void OnItemAdded(Guid item)
        {
            // Copying the delegate stops a subscriber who leaves between the null check and the
            // call from causing a null invocation.
            var handler = this.ItemAdded;
            if (handler != null)
            {
                handler(this, new ItemEventArgs(this.sessionContext.SessionKey, item));
            }
        }
    }
}
