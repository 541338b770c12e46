/*
 * Generic client bookkeeping for callback subscriptions: callbacks are kept by session id under
 * one lock. Subclasses attach their change events when the first client is added and detach them
 * when the last one is removed.
 */
using ZenteRix.Api.Core.System;
using System.Collections.Generic;

namespace ZenteRix.Automation.Server.Services
{
    internal abstract class SubscriptionBase<TCallbackService> : DisposableBase
    {
        private protected readonly object SubscriptionLock = new object();

        protected readonly IDictionary<string, TCallbackService> Clients = new Dictionary<string, TCallbackService>();

        /// <summary>
        /// Returns false when disposed or when the session id is already present; only the move
        /// from zero to one client registers events.
        /// </summary>
        public bool TryAddClient(string currentSessionId, TCallbackService callBack)
        {
            lock (SubscriptionLock)
            {
                if (base.IsDisposed)
                {
                    return false;
                }

                if (Clients.ContainsKey(currentSessionId))
                {
                    return false;
                }

                Clients.Add(currentSessionId, callBack);

                if (Clients.Count == 1)
                {
                    RegisterChangeEvents();
                }
            }

            return true;
        }

        /// <summary>
        /// Returns false when disposed or when the id is unknown; removing the last client
        /// unregisters events.
        /// </summary>
        public bool TryRemoveClient(string currentSessionId)
        {
            lock (SubscriptionLock)
            {
                if (base.IsDisposed)
                {
                    return false;
                }

                if (!Clients.Remove(currentSessionId))
                {
                    return false;
                }

                if (Clients.Count == 0)
                {
                    UnregisterChangeEvents();
                }
            }

            return true;
        }

        protected abstract void RegisterChangeEvents();

        protected abstract void UnregisterChangeEvents();
    }
}
