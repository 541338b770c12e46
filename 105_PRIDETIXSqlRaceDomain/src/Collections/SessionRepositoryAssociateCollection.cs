/*
 * Holds the keys of sessions associated with one session and mirrors changes into the session
 * repository. The Collection hooks reject duplicate keys and the session's own key, remove
 * associations from the repository, keep the session's associate counter at Count, and raise
 * ItemAdded and ItemRemoved. A stored association is added through AddAssociateSession, which also
 * records a version label for each key.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Repositories.Sessions;

namespace PRIDETIX.SqlRace.Domain.Collections
{
	internal class SessionRepositoryAssociateCollection : Collection<SessionKey>, IAssociateCollection
	{
		private readonly ISessionRepository repository;
		private readonly Session session;
		private readonly ISessionContext sessionContext;

		internal SessionRepositoryAssociateCollection(ISessionRepository sessionRepository, Session session)
			: this(sessionRepository, session, new List<SessionKey>())
		{
		}

		/// <summary>
		/// Collection&lt;T&gt; wraps the given list rather than copying it, so changes made here
		/// also appear in associates.
		/// </summary>
		internal SessionRepositoryAssociateCollection(ISessionRepository sessionRepository, Session session, IList<SessionKey> associates)
			: base(associates)
		{
			this.repository = sessionRepository;
			this.session = session;
			this.sessionContext = session.SessionContext;
		}

		internal SessionRepositoryAssociateCollection(ISessionRepository sessionRepository, SessionSummary session, IList<SessionKey> associates)
			: base(associates)
		{
			this.repository = sessionRepository;
			// A summary supplies no Session, so UpdateCounter does nothing for a collection built
			// this way.
			this.session = null;
			this.sessionContext = session.SessionContext;
		}

		public event EventHandler<ItemEventArgs> ItemAdded;

		public event EventHandler<ItemEventArgs> ItemRemoved;

		public void AddAssociateSession(SessionKey newItem, string associateName, string associateGroup, int versionNumber)
		{
			// Add runs first, so a duplicate key or the session's own key throws before the
			// association is stored or a version recorded.
			Add(newItem);
			this.repository.AddAssociation(this.sessionContext.SessionKey, newItem, associateName, associateGroup, versionNumber);
			// The number is padded to at least three digits: group "Main" with version 7 gives
			// "Main.007", and version 1234 gives "Main.1234".
			this.associatedSessionVersions[newItem] = $"{associateGroup}.{versionNumber:D3}";
		}

		private readonly IDictionary<SessionKey, string> associatedSessionVersions = new Dictionary<SessionKey, string>();

		public IList<SessionKey> AsNewList()
		{
			return new List<SessionKey>(Items);
		}

		/// <summary>
		/// Returns a label only for keys added through AddAssociateSession; any other key,
		/// including those passed to the constructor, gives an empty string.
		/// </summary>
		public string GetAssociatedSessionVersion(SessionKey sessionKey)
		{
			if (!this.associatedSessionVersions.TryGetValue(sessionKey, out string result))
			{
				return string.Empty;
			}

			return result;
		}

		protected override void ClearItems()
		{
			// Clears all of this session's associations in one repository call, and no ItemRemoved
			// event is raised for each key.
			repository.ClearAssociations(sessionContext.SessionKey);
			base.ClearItems();
			UpdateCounter();
		}

		protected override void InsertItem(int index, SessionKey newItem)
		{
			if (base.Contains(newItem))
			{
				throw new ArgumentException("Associates collection already contains session key", "newItem");
			}

			if (newItem.Equals(sessionContext.SessionKey))
			{
				throw new ArgumentException("The associate session key cannot be the same as the key for this session", "newItem");
			}

			base.InsertItem(index, newItem);
			AddAssociate(newItem);
		}

		protected override void RemoveItem(int index)
		{
			// The association is removed and ItemRemoved raised while the key is still in the
			// list, because base[index] must be read before the base removal.
			RemoveAssociation(index);
			base.RemoveItem(index);
		}

		protected override void SetItem(int index, SessionKey newItem)
		{
			// Setting the same key again does nothing; this is checked before the Contains test,
			// which would otherwise reject the key as a duplicate.
			if (base[index] == newItem)
			{
				return;
			}

			if (base.Contains(newItem))
			{
				throw new ArgumentException("Associates collection already contains session key", "newItem");
			}

			if (newItem.Equals(sessionContext.SessionKey))
			{
				throw new ArgumentException("The associate session key cannot be the same as the key for this session", "newItem");
			}

			RemoveAssociation(index);
			base.SetItem(index, newItem);
			AddAssociate(newItem);
		}

		private void AddAssociate(SessionKey newItem)
		{
			UpdateCounter();
			OnItemAdded(newItem);
		}

		private void OnItemAdded(SessionKey item)
		{
			EventHandler<ItemEventArgs> itemAdded = ItemAdded;

			if (itemAdded != null)
			{
				itemAdded(this, new ItemEventArgs(this.sessionContext.SessionKey, item));
			}
		}

		private void OnItemRemoved(SessionKey item)
		{
			EventHandler<ItemEventArgs> itemAdded = ItemRemoved;

			if (itemAdded != null)
			{
				itemAdded(this, new ItemEventArgs(this.sessionContext.SessionKey, item));
			}
		}

		private void RemoveAssociation(int index)
		{
			SessionKey removedItem = base[index];
			this.repository.RemoveAssociation(this.sessionContext.SessionKey, removedItem);
			OnItemRemoved(removedItem);
		}

		private void UpdateCounter()
		{
			if (this.session != null)
			{
				session.SessionEntityCounters.SessionAssociates.SetValue(Count);
			}
		}
	}
}
