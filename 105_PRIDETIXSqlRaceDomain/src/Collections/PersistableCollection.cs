/*
 * Keeps an in-memory, session-scoped list of entities in step with an item repository and with
 * change notifications. Items added or set through these members get the context's SessionId
 * stamped on them. The Collection hooks InsertItem, SetItem, RemoveItem and ClearItems persist the
 * change and then notify. AddNoRepository and RemoveNoRepository change only the list and notify.
 * The NoEvent members change the list and the repository without notifying. Notifications go first
 * to the event aggregator, keyed by this collection's SessionIndexer, and then to the ItemAdded
 * and ItemRemoved handlers; suspendEvents silences both while the initial items load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Common.Events;
using PRIDETIX.SqlRace.Domain.Events;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Remoting.Server;
using PRIDETIX.SqlRace.Domain.Repositories.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Collections
{
	public class PersistableCollection<T> : SynchronizedList<T>, IPersistableCollectionInternal<T> where T : EntityBase
	{
		[NonSerialized]
		private readonly IItemRepository<T> repository;

		[NonSerialized]
		internal readonly ISessionContext SessionContext;

		private readonly SessionIndexer sessionIndexer;

		/// <summary>
		/// Set only by InitialAddItems; while it is true, OnItemAdded and OnItemRemoved return
		/// without publishing anything or raising events.
		/// </summary>
		[NonSerialized] private volatile bool suspendEvents;

		internal PersistableCollection(IItemRepository<T> repository, ISessionContext sessionContext, IEventAggregator eventAggregator)
		{
			this.repository = repository;
			SessionContext = sessionContext;
			EventAggregator = eventAggregator;
			sessionIndexer = new SessionIndexer(sessionContext);
		}

		internal PersistableCollection(IItemRepository<T> repository, ISessionContext sessionContext, IEventAggregator eventAggregator, IEnumerable<T> items)
			: this(repository, sessionContext, eventAggregator)
		{
			InitialAddItems(items);
		}

		internal IEnumerable<T> CollectionItems => this;

		[field: NonSerialized]
		internal IEventAggregator EventAggregator { get; }

		/// <summary>
		/// Goes through ClearItems, so each item is removed from the repository and reported one at
		/// a time.
		/// </summary>
		public void Clear()
		{
			ClearItems();
		}

		public override void Add(IEnumerable<T> elements)
		{
			foreach (EntityBase entityBase in elements)
			{
				entityBase.SessionId = SessionContext.SessionId;
			}

			base.Add(elements);
		}

		/// <summary>
		/// Overwrite an item in a list providing it intersects the match predicate.
		/// </summary>
		/// <param name="item">T.</param>
		/// <param name="func">Predicate function to match from 'x'.</param>
		/// <returns>True if overwritten false if added.</returns>
		public bool Overwrite(T item, Predicate<T> func)
		{
			// Only the first match is replaced, and any further items that satisfy func stay. With
			// no match, item is appended through Add and the method returns false.
			T predicateItem = this.FirstOrDefault(x => func(x));
			if (predicateItem == null)
			{
				Add(item);
			}
			else
			{
				var index = IndexOf(predicateItem);
				// SetItem removes the replaced item from the repository, stores and persists the
				// new one, and raises only an added notification.
				SetItem(index, item);
				return true;
			}

			return false;
		}

		void IPersistableCollectionInternal<T>.AddNoRepository(T item)
		{
			AddNoRepository(item);
		}

		void IPersistableCollectionInternal<T>.RemoveNoRepository(T item)
		{
			RemoveNoRepository(item);
		}

		public bool RemoveAll(Predicate<T> func)
		{
			bool removed = false;
			// Matches are copied to a list first so the collection is not changed while it is
			// being enumerated, and the repository removal is done as one batch before the list is
			// touched.
			var list = this.Where(x => func(x)).ToList();
			repository.Remove(list);

			foreach (T item in list)
			{
				var index = IndexOf(item);
				// Calls the base removal directly rather than this class's RemoveItem, so the
				// repository is not asked to remove each item a second time and no removed
				// notification is raised.
				base.RemoveItem(index);
				removed = true;
			}

			return removed;
		}

		protected virtual void AddNoRepository(T item)
		{
			// Appends at the end and notifies, without writing to the repository.
			var index = Count;
			item.SessionId = SessionContext.SessionId;
			base.InsertItem(index, item);
			OnItemAdded(item);
		}

		protected override void ClearItems()
		{
			// Walks from the last index down, so removing an item never shifts the indexes still
			// to be visited; each removal persists and notifies through RemoveItem.
			for (var index = Items.Count - 1; index >= 0; index--)
			{
				RemoveItem(index);
			}
		}

		protected void InitialAddItems(IEnumerable<T> items)
		{
			if (items == null)
			{
				return;
			}

			// Events are suspended for the whole load, so building a collection from existing
			// items raises no added notifications.
			suspendEvents = true;
			foreach (var item in items)
			{
				item.SessionId = SessionContext.SessionId;
				AddNoRepository(item);
			}

			suspendEvents = false;
		}

		protected override void InsertItem(int index, T newItem)
		{
			newItem.SessionId = SessionContext.SessionId;
			base.InsertItem(index, newItem);
			// AddItem persists the item and then raises the added notifications.
			AddItem(newItem);
		}

		protected virtual void PublishAddedEvent(T item)
		{
			if (EventAggregator != null)
			{
				EventAggregator.GetEvent<EntityAddedEvent<KeyValuePair<SessionIndexer, T>>>()
					.Publish(new KeyValuePair<SessionIndexer, T>(sessionIndexer, item));
			}
		}

		protected virtual void PublishRemovedEvent(T item)
		{
			EventAggregator.GetEvent<EntityRemovedEvent<KeyValuePair<SessionIndexer, T>>>().Publish(new KeyValuePair<SessionIndexer, T>(sessionIndexer, item));
		}

		protected override void RemoveItem(int index)
		{
			// The item is read before the base removal, because afterwards index points at a
			// different item or past the end.
			T removedItem = this[index];
			this.repository.Remove(removedItem);
			base.RemoveItem(index);
			OnItemRemoved(removedItem);
		}

		protected virtual void RemoveNoRepository(T item)
		{
			var index = IndexOf(item);
			if (index == -1)
			{
				return;
			}

			base.RemoveItem(index);
			OnItemRemoved(item);
		}

		protected override void SetItem(int index, T newItem)
		{
			newItem.SessionId = SessionContext.SessionId;
			// Returns early when the slot already holds newItem, so setting the same item again
			// does not remove it from the repository and re-add it; SessionId is stamped even
			// then.
			if (this[index] == newItem)
			{
				return;
			}

			this.repository.Remove(this[index]);
			base.SetItem(index, newItem);
			AddItem(newItem);
		}

		internal virtual void AddNoEvent(T item)
		{
			var index = Count;
			item.SessionId = SessionContext.SessionId;
			base.InsertItem(index, item);
			this.repository.Add(item);
		}

		/// <summary>
		/// The batch is inserted first and then written to the repository in one call, so items is
		/// enumerated twice. For example, with 3 items present, a batch of 2 lands at indexes 3 and
		/// 4.
		/// </summary>
		internal virtual void AddNoEvent(IEnumerable<T> items)
		{
			// Items go in after existing items, in the order of the batch.
			var index = Count;
			foreach (T item in items)
			{
				item.SessionId = SessionContext.SessionId;
				base.InsertItem(index++, item);
			}

			this.repository.Add(items);
		}

		internal IList<T> AsNewList()
		{
			return new List<T>(this);
		}

		internal void RemoveAt(int index)
		{
			RemoveItem(index);
		}

		internal void RemoveNoEvent(T item)
		{
			// The repository removal happens even when the item is not in the list, and no
			// notification is raised either way.
			repository.Remove(item);
			var index = IndexOf(item);
			if (index != -1)
			{
				base.RemoveItem(index);
			}
		}

		/// <summary>
		/// Replaces the item in the list only, with no repository change and no notification.
		/// </summary>
		internal virtual void SetNoRepository(int index, T newItem)
		{
			newItem.SessionId = SessionContext.SessionId;
			if (this[index] == newItem)
			{
				return;
			}

			base.SetItem(index, newItem);
		}

		public event EventHandler<ItemEventArgs> ItemAdded;
		public event EventHandler<ItemEventArgs> ItemRemoved;

		private void AddItem(T newItem)
		{
			this.repository.Add(newItem);
			OnItemAdded(newItem);
		}

		private void OnItemAdded(T item)
		{
			if (suspendEvents)
			{
				return;
			}
			
			PublishAddedEvent(item);
			// The aggregator is published to before the ItemAdded handlers run; the aggregator
			// payload is keyed by the session indexer and the handlers' payload by the session
			// key.
			ItemAdded?.Invoke(this, new ItemEventArgs(SessionContext.SessionKey, item));
		}

		private void OnItemRemoved(T item)
		{
			if (suspendEvents)
			{
				return;
			}
			
			PublishRemovedEvent(item);
			ItemRemoved?.Invoke(this, new ItemEventArgs(SessionContext.SessionKey, item));
		}
	}
}
