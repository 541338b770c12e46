/*
 * Prepares received laps before the generic CollectionProcessor handling. Every lap without an Id
 * gets one from Lap.GenerateId, for removals as well as adds. In an Add, the last lap of the batch
 * has its EndTime cleared.
 */
using System;
using System.Linq;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Collections;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;

namespace PRIDETIX.SqlRace.Domain.Remoting
{
    /// <summary>
    /// This class should not be accessed outside of this assembly.
    /// </summary>
    internal class LapCollectionProcessor : CollectionProcessor<Lap>
    {
        public LapCollectionProcessor(IPersistableCollectionInternal<Lap> items, SessionKey sessionKey, Func<Lap, Lap, bool> matcher)
            : base(items, sessionKey, matcher)
        {
        }

        public override void ProcessMessage(EntityMessage<Lap> message)
        {
            foreach (Lap lap in message.Items)
            {
                if (lap.Id == default)
                {
                    lap.Id = Lap.GenerateId(lap);
                }
            }

            if (message.ActionType == ItemActionType.Add)
            {
                if (message.Items.Any())
                {
                    // For laps 3, 4 and 5 in one Add, only lap 5 ends up with a null EndTime; an
                    // empty batch is left as is.
                    message.Items.Last().EndTime = null;
                }
            }

            base.ProcessMessage(message);
        }
    }
}
