/*
 * Extends the persisted session collection for session data items that can carry binary payloads,
 * adding de-duplication, binary cleanup and audit entries. Inserting or loading an item that
 * IsMatching an existing one replaces that item instead of adding a second copy. Removals delete
 * any stored binary data first. Replace swaps the whole set through the items DAL in one call,
 * then rebuilds the list without touching the item repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using PRIDETIX.SqlRace.Common.Events;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Repositories;
using PRIDETIX.SqlRace.Domain.Repositories.Interfaces;
using PRIDETIX.SqlRace.Domain.Repositories.Items;

namespace PRIDETIX.SqlRace.Domain.Collections
{
	public class SessionDataItemsCollection<T> : PersistableCollection<T> where T : SessionDataItem
	{
		/// <summary>
		/// Assigned only after the base constructor has loaded the initial items, so the load path
		/// through AddNoRepository must not use it.
		/// </summary>
		[NonSerialized]
		private readonly IBinaryItemRepository<T> binaryItemRepository;

		internal SessionDataItemsCollection(IBinaryItemRepository<T> repository, ISessionContext sessionContext, IEventAggregator eventAggregator)
			: this(repository, sessionContext, eventAggregator, null)
		{
		}

		internal SessionDataItemsCollection(IBinaryItemRepository<T> repository, ISessionContext sessionContext, IEventAggregator eventAggregator, IEnumerable<T> items)
			: base(repository, sessionContext, eventAggregator, items)
		{
			binaryItemRepository = repository;
		}

		public byte[] GetBinaryData(T item)
		{
			return this.binaryItemRepository.GetBinaryData(item);
		}

		public Guid GetPersistableGuid()
		{
			// The 4-byte hash is run through MD5, whose 16-byte digest is exactly the size a Guid
			// needs, so equal hash codes give the same Guid.
			int hashCode = PersistableHashCode.GetPersistableHashCode(this);
			using (var md5 = MD5.Create())
			{
				return new Guid(md5.ComputeHash(BitConverter.GetBytes(hashCode)));
			}
		}

		public void Replace(List<T> newItems)
		{
			var itemsDal = DataAccessFactory.GetInstance<IItemsDal<T>>(SessionContext);

			List<SessionDataItem> existingItemsList = Items.Cast<SessionDataItem>().ToList();
			List<SessionDataItem> newItemList = newItems.Cast<SessionDataItem>().ToList();

			itemsDal.Replace(SessionContext.SessionId, existingItemsList, newItemList);

			// Iterates over a copy because RemoveNoRepository changes Items; these removals and
			// the adds below raise notifications but touch neither the binary data nor the
			// repository.
			foreach (T item in Items.ToList())
			{
				RemoveNoRepository(item);
			}

			foreach (T item in newItems)
			{
				AddNoRepository(item);
			}
		}

		/// <summary>
		/// Field initializers run before the base constructor, so this lock already exists when
		/// InitialAddItems calls the overridden AddNoRepository.
		/// </summary>
		private readonly object collectionLock = new object();

		protected override void RemoveItem(int index)
		{
			lock (collectionLock)
			{
				T removedItem = Items[index];
				if (removedItem.BinaryDataGuid.HasValue)
				{
					if (removedItem.BinaryDataGuid.Value != Guid.Empty)
					{
						this.binaryItemRepository.Remove(removedItem);
					}
				}
				// Audit logging
				WriteAuditEntry(removedItem, AuditType.Deleted);
				base.RemoveItem(index);
			}
		}

		protected override void InsertItem(int index, T newItem)
		{
			lock (collectionLock)
			{
				T oldItem = FindMatchingItem(newItem);
				if (oldItem != null)
				{
					// An item equal to one already present is ignored. A matching item with a
					// different value replaces the existing one in place through SetItem, in which
					// case index is not used.
					if (!oldItem.IsMatchingValue(newItem))
					{
						// Audit logging
						WriteAuditEntry(newItem, AuditType.Amended);
						SetItem(Items.IndexOf(oldItem), newItem);
					}

					return;
				}

				// Audit logging
				WriteAuditEntry(newItem, AuditType.Created);
				base.InsertItem(index, newItem);
			}
		}

		protected override void AddNoRepository(T item)
		{
			lock (collectionLock)
			{
				T foundItem = FindMatchingItem(item);

				if (foundItem != null)
				{
					SetNoRepository(Items.IndexOf(foundItem), item);
				}
				else
				{
					base.AddNoRepository(item);	
				}
			}

		}

		void WriteAuditEntry(T item, AuditType auditType)
		{
			if (!(item is Constant))
				Audit.Write(SessionContext, auditType, "Session item \"" + item.Name + "\" " + auditType.ToString().ToLower());
		}

		T FindMatchingItem(T newItem)
		{
			// SingleOrDefault throws if more than one existing item matches.
			return Items.Where(item => item.IsMatching(newItem)).SingleOrDefault();
		}
	}
}
