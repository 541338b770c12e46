using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Repositories.Sessions;

namespace PRIDETIX.SqlRace.Domain.Collections
{
    /// <summary>
    /// The associated sessions of a session with their association name, group and version;
    /// adding and removing an associate stores or removes the link in the session repository.
    /// </summary>
    internal class SessionRepositoryExtendedAssociateCollection : Collection<ExtendedAssociate>, IExtendedAssociateCollection
    {
        private readonly ISessionRepository repository;
        private readonly ISessionContext sessionContext;

        /// <summary>
        /// The initial associates are copied into a new list. They are not validated, not written
        /// to the repository and raise no events; only later inserts do.
        /// </summary>
        internal SessionRepositoryExtendedAssociateCollection(ISessionRepository sessionRepository, Session session, IList<ExtendedAssociate> associates)
            : base(new List<ExtendedAssociate>(associates))
        {
            repository = sessionRepository;
            sessionContext = session.SessionContext;
        }

        internal SessionRepositoryExtendedAssociateCollection(ISessionRepository sessionRepository, SessionSummary session, IList<ExtendedAssociate> associates)
            : base(new List<ExtendedAssociate>(associates))
        {
            repository = sessionRepository;
            sessionContext = session.SessionContext;
        }

        public event EventHandler<ItemEventArgs> ItemAdded;

        public event EventHandler<ItemEventArgs> ItemRemoved;

        public IList<ExtendedAssociate> AsNewList()
        {
            return new List<ExtendedAssociate>(Items);
        }

        protected override void InsertItem(int index, ExtendedAssociate item)
        {
            // Validation runs before the local insert and the repository write, so a rejected item
            // changes neither.
            Validate(item);
            base.InsertItem(index, item);
            // The link is stored after the item is in the list. ItemAdded is raised only once both
            // have happened.
            repository.AddAssociation(sessionContext.SessionKey, item.SessionKey, item.AssociatedName, item.AssociateGroup, item.Version);
            ItemAdded?.Invoke(this, new ItemEventArgs(sessionContext.SessionKey, item));
        }

        protected override void SetItem(int index, ExtendedAssociate item)
        {
            // Setting an equal item does nothing: there is no repository call and no event.
            if (Equals(base[index], item))
            {
                return;
            }

            // A replacement is a remove followed by an insert. The old link is dropped, the new
            // item is validated against the remaining items, and ItemRemoved then ItemAdded are
            // raised.
            RemoveItem(index);
            InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            var removed = base[index];
            // The stored link is removed before the item leaves the list.
            repository.RemoveAssociation(sessionContext.SessionKey, removed.SessionKey);
            base.RemoveItem(index);
            ItemRemoved?.Invoke(this, new ItemEventArgs(sessionContext.SessionKey, removed));
        }

        protected override void ClearItems()
        {
            // All links go in one repository call, and no ItemRemoved events are raised for a
            // clear.
            repository.ClearAssociations(sessionContext.SessionKey);
            base.ClearItems();
        }

        private void Validate(ExtendedAssociate item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            // A session cannot be associated with itself, and each associated session key may
            // appear only once.
            if (item.SessionKey.Equals(sessionContext.SessionKey))
            {
                throw new ArgumentException("The associate session key cannot be the same as the key for this session", nameof(item));
            }

            foreach (var existing in Items)
            {
                if (existing.SessionKey.Equals(item.SessionKey))
                {
                    throw new ArgumentException("Associates collection already contains session key", nameof(item));
                }
            }
        }
    }
}
