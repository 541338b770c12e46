using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Collections
{
    /// <summary>
    /// Gives a single view over the events of several child sessions. It keeps the list that was
    /// passed in and does not copy it.
    /// </summary>
    public class AggregateEventCollection
    {
        private readonly List<Session> childSessions;

        internal AggregateEventCollection(List<Session> childSessions)
        {
            this.childSessions = childSessions;
        }

        /// <summary>
        /// Returns all events of the child sessions that occur within the specified time range.
        /// </summary>
        /// <param name="startTime">The start time of the time range.</param>
        /// <param name="endTime">The end time of the time range.</param>
        public IList<Event> GetEventData(long startTime, long endTime)
        {
            // Results are concatenated in child-session order and are not sorted by time. An event
            // that appears in two sessions shows up twice.
            var events = new List<Event>();
            foreach (var session in childSessions)
            {
                events.AddRange(session.Events.GetEventData(startTime, endTime));
            }

            return events;
        }
    }
}
