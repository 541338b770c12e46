/*
 * Mirrors received event messages into the session's event collection: each item of an Add is
 * added, and each item of a Remove is removed. No matcher or session key is involved; the received
 * Event instance itself is handed to RemoveNoRepository.
 */
using PRIDETIX.SqlRace.Domain.Collections;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;

namespace PRIDETIX.SqlRace.Domain.Remoting
{
    /// <summary>
    /// This class should not be accessed outside of this assembly.
    /// </summary>
    internal class EventCollectionProcessor
    {
        private readonly EventCollection items;

        public EventCollectionProcessor(EventCollection items)
        {
            this.items = items;
        }

        public void ProcessMessage(EntityMessage<Event> message)
        {
            if (message.ActionType == ItemActionType.Add)
            {
                foreach (Event item in message.Items)
                {
                    this.items.AddNoRepository(item);
                }
            }
            else if (message.ActionType == ItemActionType.Remove)
            {
                foreach (Event item in message.Items)
                {
                    this.items.RemoveNoRepository(item);
                }
            }
        }
    }
}
