/*
 * Applies a received add or remove message to an in-memory persistable collection. Adds go
 * straight in; a removal looks for the local item that the stored matcher pairs with each received
 * item. Items implementing IEntityWithSessionKey get the processor's session key before either
 * step.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Collections;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Remoting
{
    /// <summary>
    /// This class should not be accessed outside of this assembly.
    /// </summary>
    internal class CollectionProcessor<T> where T : EntityBase
    {
        private readonly IPersistableCollectionInternal<T> items;
        private readonly SessionKey sessionKey;
        private readonly Func<T, T, bool> matcher;

        public CollectionProcessor(IPersistableCollectionInternal<T> items, SessionKey sessionKey, Func<T, T, bool> matcher)
        {
            this.items = items;
            this.sessionKey = sessionKey;
            this.matcher = matcher;
        }

        /// <summary>
        /// A message whose ActionType is neither Add nor Remove changes nothing. The method is
        /// virtual so LapCollectionProcessor can prepare laps before this runs.
        /// </summary>
        public virtual void ProcessMessage(EntityMessage<T> message)
        {
            if (message.ActionType == ItemActionType.Add)
            {
                foreach (T item in message.Items)
                {
                    if (item is IEntityWithSessionKey withKey)
                    {
                        withKey.SessionKey = this.sessionKey;
                    }
                    this.items.AddNoRepository(item);
                }
            }
            else if (message.ActionType == ItemActionType.Remove)
            {
                foreach (T item in message.Items)
                {
                    if (item is IEntityWithSessionKey withKey)
                    {
                        withKey.SessionKey = this.sessionKey;
                    }
                    // Only the first local match per received item is removed, and a received item
                    // with no match is skipped without error.
                    var itemToRemove = this.items.FirstOrDefault(x => this.matcher(x, item));
                    if (itemToRemove != null)
                        this.items.RemoveNoRepository(itemToRemove);
                }
            }
        }
    }
}
