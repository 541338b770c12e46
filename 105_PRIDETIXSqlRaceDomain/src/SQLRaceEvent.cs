using System;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Event class for SQL Race
    /// </summary>
    public class SQLRaceEvent : EventArgs
    {
        /// <summary>
        /// Creates a new SQLRaceEvent object
        /// </summary>
        /// <param name="sqlRaceEventType"></param>
        /// <param name="eventInfo"></param>
        /// <param name="eventPayload"></param>
        public SQLRaceEvent(SQLRaceEventType sqlRaceEventType, string eventInfo, object eventPayload)
        {
            // EventPayload is typed as object, so consumers must cast it according to
            // SqlRaceEventType.
            this.SqlRaceEventType = sqlRaceEventType;
            this.EventInfo = eventInfo;
            this.EventPayload = eventPayload;
        }

        /// <summary>
        /// The event info
        /// </summary>
        public string EventInfo { get; }

        /// <summary>
        /// The event payload
        /// </summary>
        public object EventPayload { get; }
        

        /// <summary>
        /// The SQLRace event type
        /// </summary>
        public SQLRaceEventType SqlRaceEventType { get; }

    }
}
