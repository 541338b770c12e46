namespace PRIDETIX.SqlRace.Common.Events
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    /// <summary>
    /// Base class for <see cref="EventBase"/> implementations. This class is abstract.
    /// </summary>
    public abstract class EventBase : IDisposable
    {
        /// <summary>
        /// Volatile because it is written under the read lock, which many publishing threads can
        /// hold at once.
        /// </summary>
        private volatile bool isPruneRequired;

        private readonly List<IEventSubscription> subscriptions = new List<IEventSubscription>();
        /// <summary>
        /// Recursion is allowed so that a thread already holding the lock can enter it again.
        /// </summary>
        private readonly ReaderWriterLockSlim subscriptionsLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        /// <summary>
        /// Gets the list of current subscribers to this <see cref="EventBase"/>.
        /// <para/><b>Accesing any member of <see cref="Subscriptions"/> is not thread safe;</b>
        /// if <see cref="EventBase"/> subclass is generating multiple threads, locking must be done in any member accessing
        /// <see cref="Subscriptions"/>
        /// </summary>
        protected ICollection<IEventSubscription> Subscriptions
        {
            get { return subscriptions; }
        }

        /// <summary>
        /// Locks the subscriptions and adds the new subscription to it.
        /// </summary>
        /// <param name="eventSubscription">The <see cref="IEventSubscription"/> subscription object.</param>
        /// <param name="token">A <see cref="SubscriptionToken"/> that identifies the subscription.</param>
        /// <returns>The <see cref="SubscriptionToken"/> for the subscription.</returns>
        protected virtual SubscriptionToken InternalSubscribe(IEventSubscription eventSubscription, Guid token)
        {
            if (eventSubscription is null)
            {
                throw new ArgumentNullException(nameof(eventSubscription));
            }

            // The token is set before the subscription is added, so a publish never sees the
            // subscription without one. Duplicate Guids are not rejected.
            eventSubscription.SubscriptionToken = new SubscriptionToken(token);

            subscriptionsLock.EnterWriteLock();
            try
            {
                Subscriptions.Add(eventSubscription);
            }
            finally
            {
                subscriptionsLock.ExitWriteLock();
            }

            return eventSubscription.SubscriptionToken;
        }

        /// <summary>
        /// Retrieves the list of subscribers and invokes each event using its chosen delivery mechanism. 
        /// </summary>
        /// <param name="arguments">Arguments received from the subscribers callbacks.</param>
        /// <remarks>
        /// This class is to be invoked by derived implementatons of this <see cref="EventBase"/> class, not by external classes.
        /// </remarks>
        protected virtual void InternalPublish(params object[] arguments)
        {
            // Strategies are collected under the read lock and run after it is released, so a
            // handler can subscribe or unsubscribe without deadlock.
            foreach (var executionStrategy in GetStrategies())
            {
                executionStrategy(arguments);
            }

            // Dead subscriptions are removed only after delivery, on the publishing thread.
            if (isPruneRequired)
            {
                PruneSubscriptions();
            }
        }

        /// <summary>
        /// Publishes to a specific subscription
        /// </summary>
        protected virtual void InternalPublish(Guid token, params object[] arguments)
        {
            foreach (var executionStrategy in GetMatchingStrategies(token))
            {
                executionStrategy(arguments);
            }

            if (isPruneRequired)
            {
                PruneSubscriptions();
            }
        }

        /// <summary>
        /// Checks the list of subscribers for dead subscribers and removes them.
        /// </summary>
        private void PruneSubscriptions()
        {
            subscriptionsLock.EnterWriteLock();

            // Cleared only once the write lock is held, so no publisher can flag a dead entry
            // between the reset and the scan.
            isPruneRequired = false;

            try
            {
                // Walks backwards so that RemoveAt does not shift entries not yet visited.
                for (var i = Subscriptions.Count - 1; i >= 0; i--)
                {
                    if (!subscriptions[i].HasExecutionStrategy())
                    {
                        subscriptions.RemoveAt(i);
                    }
                }
            }
            finally
            {
                subscriptionsLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Unsubscribes a subscriber from the current <see cref="EventBase"/> using its <see cref="SubscriptionToken"/>.
        /// </summary>
        /// <param name="token">The <see cref="SubscriptionToken"/> received when subscribing to the event.</param>
        /// <remarks>
        /// If the token is not recognized, no action is performed.
        /// </remarks>
        public virtual void Unsubscribe(SubscriptionToken token)
        {
            subscriptionsLock.EnterWriteLock();

            try
            {
                // Only the first subscription with this token is removed; others sharing the Guid
                // remain.
                IEventSubscription subscription = Subscriptions.FirstOrDefault(evt => evt.SubscriptionToken == token);

                if (subscription != null)
                {
                    Subscriptions.Remove(subscription);
                }
            }
            finally
            {
                subscriptionsLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Checks if the <paramref name="token"/> exists on the subscriber list.
        /// </summary>
        /// <param name="token">The <see cref="SubscriptionToken"/> received when subscribing to the event.</param>
        /// <returns><see langword="True"/> if the token is found, <see langword="false"/> if not.</returns>
        public bool Contains(SubscriptionToken token)
        {
            subscriptionsLock.EnterReadLock();

            try
            {
                IEventSubscription subscription = Subscriptions.FirstOrDefault(evt => evt.SubscriptionToken == token);

                return subscription != null;
            }
            finally
            {
                subscriptionsLock.ExitReadLock();
            }
        }

        /// <summary>
        /// Returns the list of execution strategies held by the subscriber. Each item is a 
        /// <see cref="IEventSubscription.GetExecutionStrategy()"/> collection. If the subscriber is a dead subscriber, 
        /// flags the EventBase for dead subscriber removal.
        /// </summary>
        private List<Action<object[]>> GetStrategies()
        {
            var executionStrategies = new List<Action<object[]>>();
            subscriptionsLock.EnterReadLock();

            try
            {
                // Walks from the end, so the newest subscriptions are delivered first.
                for (int i = Subscriptions.Count - 1; i >= 0; i--)
                {
                    var listStrategy = subscriptions[i].GetExecutionStrategy();

                    // A null strategy marks a dead subscription. It is skipped now and removed by
                    // the prune after delivery.
                    if (listStrategy == null)
                    {
                        isPruneRequired = true;
                    }
                    else
                    {
                        executionStrategies.Add(listStrategy);
                    }
                }
            }
            finally
            {
                subscriptionsLock.ExitReadLock();
            }

            return executionStrategies;
        }

        /// <summary>
        /// Returns the list of execution strategies held by the subscriber. Each item is a 
        /// <see cref="IEventSubscription.GetExecutionStrategy()"/> collection. If the subscriber is a dead subscriber, 
        /// flags the EventBase for dead subscriber removal.
        /// </summary>
        private List<Action<object[]>> GetMatchingStrategies(Guid token)
        {
            var executionStrategies = new List<Action<object[]>>();
            subscriptionsLock.EnterReadLock();

            try
            {
                for (int i = Subscriptions.Count - 1; i >= 0; i--)
                {
                    // Entries with other tokens are skipped without checking whether they are
                    // dead.
                    if (subscriptions[i].SubscriptionToken.Value != token)
                    {
                        continue;
                    }

                    var listStrategy = subscriptions[i].GetExecutionStrategy();

                    if (listStrategy == null)
                    {
                        isPruneRequired = true;
                    }
                    else
                    {
                        executionStrategies.Add(listStrategy);
                    }
                }
            }
            finally
            {
                subscriptionsLock.ExitReadLock();
            }

            return executionStrategies;
        }

        /// <summary>
        /// Releases the managed resources used by the <see cref="EventBase" />, and optionally releases unmanaged resources.
        /// </summary>
        /// <param name="disposing"><see langword="true" /> to release both managed and unmanaged resources; <see langword="false" /> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // After this, subscribing, publishing, unsubscribing and Contains all throw
                // ObjectDisposedException from the lock. The subscription list itself is not
                // cleared.
                subscriptionsLock?.Dispose();
            }
        }

        /// <summary>
        /// Releases all managed and unmanaged resources used by <see cref="EventBase" />.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
