using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using ZenteRix.Api;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using SELNEVO.Core;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
    /// <summary>
    /// Session list kept in step with two key sets: sessionKeys holds the keys of the sessions
    /// themselves, and sessionAndAssociateKeys also holds the keys of their associates. All access
    /// goes through itemsLock; events are raised after the lock is released.
    /// </summary>
    internal sealed class IndexedSessionSummaryCollection : IIndexedSessionSummaryCollection
    {
        #region Fields

        private readonly object itemsLock = new object();

        // Collection of sessionsAndAssociates key.
        private readonly HashSet<SessionKey> sessionAndAssociateKeys = new HashSet<SessionKey>();

        // Collection of session keys.
        private readonly HashSet<SessionKey> sessionKeys = new HashSet<SessionKey>();

        // Collection of sessions.
        private readonly List<IDataSourceSessionSummaryViewModel> sessions =
            new List<IDataSourceSessionSummaryViewModel>();

        #endregion

        #region Events

        // <summary>
        // Occurs when a collection change occurs.
        // </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        // <summary>
        // Occurs when a property changes.
        // </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        // <summary>
        // Gets or sets the item at the specified index.
        // </summary>
        public IDataSourceSessionSummaryViewModel this[int index]
        {
            get
            {
                lock (itemsLock)
                {
                    return sessions[index];
                }
            }
            set
            {
                IDataSourceSessionSummaryViewModel oldItem;
                lock (itemsLock)
                {
                    // The setter replaces the item and moves the indexed key from the old item to
                    // the new one.
                    oldItem = sessions[index];
                    sessions[index] = value;
                    this.sessionKeys.Remove(oldItem.SessionKey);
                    this.sessionAndAssociateKeys.Remove(oldItem.SessionKey);
                    this.AddSessionKeys(value);
                }

                this.RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, oldItem, index));
            }
        }

        // <summary>
        // Gets the number of items in the collection.
        // </summary>
        public int Count
        {
            get
            {
                lock (itemsLock)
                {
                    return sessions.Count;
                }
            }
        }

        // <summary>
        // Gets a value whether the collection is read-only.
        // </summary>
        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a single session.
        /// </summary>
        /// <param name="item">The item to add.</param>
        public void Add(IDataSourceSessionSummaryViewModel item)
        {
            // Parameter check.
            if (item == null)
            {
                throw new System.ArgumentNullException("item");
            }

            // At this stage we have to lock all access to session until all notifications are raised.
            lock (itemsLock)
            {
                // Add session.
                this.AddInternal(item);
            }

            // Notify.
            this.RaisePropertyChanged("Count");
            // Events are raised outside the lock, so handlers that read back into the collection
            // do not run while the lock is held.
            this.RaiseCollectionChanged(NotifyCollectionChangedAction.Add, new List<IDataSourceSessionSummaryViewModel> { item });
        }

        /// <summary>
        /// Clears all sessions.
        /// </summary>
        public void Clear()
        {
            List<IDataSourceSessionSummaryViewModel> removedSessions;

            // At this stage we have to lock all access to session until all notifications are raised.
            lock (itemsLock)
            {
                // The test is on the key set, not on sessions; if keys are empty while sessions
                // are not, nothing is cleared.
                if (!this.sessionAndAssociateKeys.Any())
                {
                    // Nothing to remove.
                    return;
                }
                
                // Removed sessions.
                removedSessions = this.sessions.ToList();

                // Clear keys.
                this.sessionAndAssociateKeys.Clear();
                this.sessionKeys.Clear();

                // Clear sessions.
                this.sessions.Clear();
            }

            // Notify.
            this.RaisePropertyChanged("Count");
            // Clear reports a Reset.
            this.RaiseCollectionChanged(NotifyCollectionChangedAction.Reset, removedSessions);
        }

        /// <summary>
        /// Determines whether the <see cref="T:IDataSourceSessionSummaryService"/> contains a specific value.
        /// </summary>
        /// <returns>
        /// true if <paramref name="item"/> is found in the <see cref="T:IDataSourceSessionSummaryService"/>; otherwise, false.
        /// </returns>
        /// <param name="item">The object to locate in the <see cref="T:IDataSourceSessionSummaryService"/>.</param>
        public bool Contains(IDataSourceSessionSummaryViewModel item)
        {
            // Parameter check.
            if (item == null)
            {
                throw new System.ArgumentNullException("item");
            }

            lock (itemsLock)
            {
                // An item is reported as contained when its key is known as a session or as an
                // associate.
                return this.sessionAndAssociateKeys.Contains(item.SessionKey);
            }
        }

        /// <summary>
        /// Copies to.
        /// </summary>
        public void CopyTo(IDataSourceSessionSummaryViewModel[] array, int arrayIndex)
        {
            lock (itemsLock)
            {
                this.sessions.CopyTo(array, arrayIndex);
            }
        }

        /// <summary>
        /// Removes a session.
        /// </summary>
        /// <param name="item">The session to remove.</param>
        public bool Remove(IDataSourceSessionSummaryViewModel item)
        {
            // Parameter check.
            if (item == null)
            {
                throw new System.ArgumentNullException("item");
            }

            // RemoveInternal takes the lock itself, so the check and the removal are atomic, but
            // the notification below is not.
            if (!this.RemoveInternal(item))
            {
                // Remove failed. Nothing else to do.
                return false;
            }

            // Notify.
            this.RaisePropertyChanged("Count");
            this.RaiseCollectionChanged(NotifyCollectionChangedAction.Remove, new List<IDataSourceSessionSummaryViewModel> { item });
            return true;
        }

        /// <summary>
        /// Returns a view for the collection.
        /// </summary>
        public ICollectionView CreateView()
        {
            lock (itemsLock)
            {
                // The view wraps the live inner list; later changes reach it only through this
                // collection's CollectionChanged events.
                return new ListCollectionView(this.sessions);
            }
        }

        /// <summary>
        /// Implements interface.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.</returns>
        public IEnumerator<IDataSourceSessionSummaryViewModel> GetEnumerator()
        {
            lock (itemsLock)
            {
                // This implementation doesn't save time in a collection where we have to replace all sessions.
                return this.sessions.ToList().GetEnumerator();
            }
        }
                /// <summary>
        /// Batch add method to meet the API requirements. Use more efficient batch methods where they are available.
        /// </summary>        
        public void AddRange(IEnumerable<IDataSourceSessionSummaryViewModel> items)
        {
            // Parameter check.
            if (items == null)
            {
                throw new System.ArgumentNullException("items");
            }

            // Convert as little as possible.
            List<IDataSourceSessionSummaryViewModel> itemList = items.ToList();

            // At this stage we have to lock all access to session until all notifications are raised.
            lock (itemsLock)
            {
                foreach (IDataSourceSessionSummaryViewModel newSession in itemList)
                {
                    this.AddInternal(newSession);
                }
            }

            // Notify.
            this.RaisePropertyChanged("Count");
            this.RaiseCollectionChanged(NotifyCollectionChangedAction.Add, itemList);
        }

        // <summary>
        // Determines whether the collection contains the given session or associate key.
        // </summary>
        public bool Contains(SessionKey sessionKey)
        {
            lock (itemsLock)
            {
                return this.sessionAndAssociateKeys.Contains(sessionKey);
            }
        }

        /// <summary>
        /// Checks if collection contains given associate session, but not like a typical session. This is used to present UI in special case.
        /// </summary>
        /// <param name="associateSessionKey">Associate session in question.</param>
        /// <returns>True if collection contains given associate session in a special way without having a regular session in collection with the same SessionKey.</returns>
        public bool ContainsAssociate(SessionKey associateSessionKey)
        {
            lock (itemsLock)
            {
                // True only for keys that are known solely as associates. For example, if A lists
                // B as an associate and B is not itself in the list, ContainsAssociate(B) is true
                // and ContainsAssociate(A) is false.
                return !this.sessionKeys.Contains(associateSessionKey)
                       && this.sessionAndAssociateKeys.Contains(associateSessionKey);
            }
        }

        public void RemoveAssociate(SessionKey sessionKey)
        {
            lock (itemsLock)
            { 
                // Removes only the key; session A keeps B in its Associates, and sessionKeys is
                // not touched.
                this.sessionAndAssociateKeys.Remove(sessionKey);
            }
        }

        /// <summary>
        /// Batch remove method to meet the API requirements. Use more efficient batch methods where they are available.
        /// </summary>
        public void RemoveRange(IEnumerable<IDataSourceSessionSummaryViewModel> sessionsToRemove)
        {
            // Only items that were actually removed are reported; if none were removed, no event
            // is raised.
            var removedSessions = new List<IDataSourceSessionSummaryViewModel>();

            // At this stage we have to lock all access to session until all notifications are raised.
            lock (itemsLock)
            {
                foreach (IDataSourceSessionSummaryViewModel sessionToRemove in sessionsToRemove)
                {
                    if (this.RemoveInternal(sessionToRemove))
                    {
                        removedSessions.Add(sessionToRemove);
                    }
                }
            }

            if (removedSessions.Any())
            {
                // Notify.
                this.RaisePropertyChanged("Count");
                this.RaiseCollectionChanged(NotifyCollectionChangedAction.Remove, removedSessions);
            }
        }

        // <summary>
        // Gets the session view model with the specified session key.
        // </summary>
        // <param name="viewModel">When this method returns, contains the view model with the specified key if found; otherwise null.</param>
        // <returns>True if the key was found, otherwise false.</returns>
        public bool TryGetValue(SessionKey key, out IDataSourceSessionSummaryViewModel viewModel)
        {
            lock (itemsLock)
            {
                // The hash lookup avoids a linear scan of sessions when the key is absent; when
                // present, the list is still searched.
                if (this.sessionKeys.Contains(key))
                {
                    viewModel = this.sessions.FirstOrDefault(s => s.SessionKey == key);
                    return viewModel != null;
                }
            }

            viewModel = null;
            return false;
        }

        // <summary>
        // Determines the index of a specific item in the collection
        // </summary>
        // <param name="item">The item to search for.</param>
        // <returns>The index of the item, or -1 if not found.</returns>
        public int IndexOf(IDataSourceSessionSummaryViewModel item)
        {
            lock (itemsLock)
            {
                return this.sessions.IndexOf(item);
            }
        }

        // <summary>
        // Inserts the item at the specified index.
        // </summary>
        // <param name="index">The index to insert the item.</param>
        // <param name="item">The item to insert.</param>
        // <exception cref="ArgumentNullException"><paramref name="item"/> is null.</exception>
        public void Insert(int index, IDataSourceSessionSummaryViewModel item)
        {
            // Parameter check.
            if (item == null)
            {
                throw new System.ArgumentNullException("item");
            }

            lock (itemsLock)
            {
                // Insert updates the keys and, like Add, raises events after the lock.
                this.sessions.Insert(index, item);

                AddSessionKeys(item);
            }

            this.RaisePropertyChanged("Count");
            this.RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        // <summary>
        // Removes the item at the specified index.
        // </summary>
        // <param name="index">The index to remove.</param>
        public void RemoveAt(int index)
        {
            IDataSourceSessionSummaryViewModel removedItem;
            lock (itemsLock)
            {
                // RemoveAt drops the item's key from both key sets and raises events after the lock.
                removedItem = this.sessions[index];
                this.sessions.RemoveAt(index);
                this.sessionKeys.Remove(removedItem.SessionKey);
                this.sessionAndAssociateKeys.Remove(removedItem.SessionKey);
            }

            this.RaisePropertyChanged("Count");
            this.RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedItem, index));
        }

        /// <summary>
        /// Adds an item without raising notifications.
        /// </summary>
        /// <param name="item">The item to add.</param>
        private void AddInternal(IDataSourceSessionSummaryViewModel item)
        {
            // Add session.
            this.sessions.Add(item);

            // Add session key and associate keys.
            this.AddSessionKeys(item);
        }

        /// <summary>
        /// Adds session keys without raising notifications.
        /// </summary>
        /// <param name="item">The item to add the session key from.</param>
        private void AddSessionKeys(IDataSourceSessionSummaryViewModel item)
        {
            // Add session key.
            this.sessionKeys.Add(item.SessionKey);

            // Add associate keys.
            this.sessionAndAssociateKeys.Add(item.SessionKey);
            // An associate key already present is skipped; HashSet.Add would ignore it anyway.
            foreach (IExtendedAssociateDetail associate in item.Associates)
            {
                if (!this.sessionAndAssociateKeys.Contains(associate.SessionKey))
                {
                    this.sessionAndAssociateKeys.Add(associate.SessionKey);
                }
            }
        }

        /// <summary>
        /// Raises the collection changed event.
        /// </summary>
        /// <param name="action">Event action.</param>
        /// <param name="affectedItems">Affected items.</param>
        private void RaiseCollectionChanged(NotifyCollectionChangedAction action, IList<IDataSourceSessionSummaryViewModel> affectedItems)
        {
            // The event is read twice, so a handler removed between the read and the call could
            // see a null invoke on another thread.
            if (this.CollectionChanged != null)
            {
                this.CollectionChanged(this, action == NotifyCollectionChangedAction.Reset || affectedItems.Count != 1
                    ? new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset)
                    : new NotifyCollectionChangedEventArgs(action, affectedItems[0]));
            }
        }

        /// <summary>
        /// Raises the collection changed event with the given arguments.
        /// </summary>
        /// <param name="args">Event arguments.</param>
        private void RaiseCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            if (this.CollectionChanged != null)
            {
                this.CollectionChanged(this, args);
            }
        }

        /// <summary>
        /// Raises the property changed event.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        private void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Removes an item without raising notifications.
        /// </summary>
        /// <param name="item">The item to remove.</param>
        private bool RemoveInternal(IDataSourceSessionSummaryViewModel item)
        {
            // The lock is re-entrant on the same thread, so calling this from inside RemoveRange's
            // lock is allowed.
            lock (itemsLock)
            {
                // Remove session.
                if (!this.sessions.Remove(item))
                {
                    // Item wasn't in the collection.
                    return false;
                }

                // Remove session key.
                this.sessionKeys.Remove(item.SessionKey);

                // Remove session and associate keys.
                this.sessionAndAssociateKeys.Remove(item.SessionKey);
            }

            // Returns true only when the item was removed from sessions.
            return true;
        }

        #endregion
    }
}
