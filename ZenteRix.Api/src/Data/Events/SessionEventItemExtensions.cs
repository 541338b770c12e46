using System.Collections.Generic;

namespace ZenteRix.Api.Data.Events
{
    public static class SessionEventItemExtensions
    {
        /// <summary>
        /// The last of the events (in time order) of the definition at or before the time; null when there is none.
        /// </summary>
        public static SessionEventItem GetPreviousEvent(this IEnumerable<SessionEventItem> events, long time, int eventId)
        {
            SessionEventItem previous = null;
            foreach (var item in events)
            {
                if (item.TimeStamp > time)
                {
                    break;
                }

                if (item.DefinitionKey == eventId)
                {
                    previous = item;
                }
            }

            return previous;
        }
    }
}
