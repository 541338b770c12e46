/*
 * Mirrors received session map messages into one collection of MapBase, given a name-only matcher
 * by ClientMessageProcessor. Linear and bilinear overloads share the generic ProcessMaps, so a
 * Remove deletes the first local map the matcher accepts, whatever its kind. A received map with
 * no match is skipped. Adds go in as they arrive, without a session key being set.
 */
using PRIDETIX.SqlRace.Domain.Collections;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Remoting
{
    /// <summary>
    /// This class should not be accessed outside of this assembly.
    /// </summary>
    internal class MapCollectionProcessor
    {
        private readonly IPersistableCollectionInternal<MapBase> items;
        private readonly Func<MapBase, MapBase, bool> matcher;

        public MapCollectionProcessor(IPersistableCollectionInternal<MapBase> items, Func<MapBase, MapBase, bool> matcher)
        {
            this.items = items;
            this.matcher = matcher;
        }

        public void ProcessMessage(EntityMessage<LinearMap> message)
        {
            this.ProcessMaps(message);
        }

        public void ProcessMessage(EntityMessage<BilinearMap> message)
        {
            this.ProcessMaps(message);
        }

        private void ProcessMaps<T>(EntityMessage<T> message) where T : MapBase
        {
            if (message.ActionType == ItemActionType.Add)
            {
                foreach (T item in message.Items)
                {
                    this.items.AddNoRepository(item);
                }
            }
            else if (message.ActionType == ItemActionType.Remove)
            {
                foreach (T item in message.Items)
                {
                    var itemToRemove = this.items.FirstOrDefault(x => this.matcher(x, item));
                    if (itemToRemove != null)
                        this.items.RemoveNoRepository(itemToRemove);
                }
            }
        }
    }
}
