/*
 * Mirrors received lap map messages into one collection of LapMapBase. The linear and bilinear
 * overloads both hand off to the generic ProcessMaps, so both kinds share that collection and the
 * same matching rule. Adds go straight in. A Remove deletes the first local map the matcher pairs
 * with each received map and skips any without a match. No session key is set on the items.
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
    internal class LapMapCollectionProcessor
    {
        private readonly IPersistableCollectionInternal<LapMapBase> items;
        private readonly Func<LapMapBase, LapMapBase, bool> matcher;

        public LapMapCollectionProcessor(IPersistableCollectionInternal<LapMapBase> items, Func<LapMapBase, LapMapBase, bool> matcher)
        {
            this.items = items;
            this.matcher = matcher;
        }

        public void ProcessMessage(EntityMessage<LapLinearMap> message)
        {
            this.ProcessMaps(message);
        }

        public void ProcessMessage(EntityMessage<LapBilinearMap> message)
        {
            this.ProcessMaps(message);
        }

        private void ProcessMaps<T>(EntityMessage<T> message) where T : LapMapBase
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
