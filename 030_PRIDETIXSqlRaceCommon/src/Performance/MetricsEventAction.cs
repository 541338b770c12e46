/*
 * Immutable record of one metric event, holding group, name, priority, an optional description and
 * the UTC time of creation.
 */
using PRIDETIX.SqlRace.Enumerators;
using System;

namespace PRIDETIX.SqlRace.Common.Performance
{

    public struct MetricsEventAction
    {
        /// <summary>
        /// Chains to the four-argument constructor with an empty description.
        /// </summary>
        public MetricsEventAction(string group, string eventName, EventPriorityType eventPriorityType):this(group,eventName, eventPriorityType,string.Empty)
        {
        }
        public MetricsEventAction(string group, string eventName, EventPriorityType eventPriorityType, string description)
        {
            // Clears every field first, so the struct is fully assigned before its auto-properties
            // are set.
            this = new MetricsEventAction();
            Timestamp = DateTime.UtcNow;
            Group = group;
            EventName = eventName;
            Priority = eventPriorityType;
            Description = description;
        }

        public string Description { get; private set; }
        public string Group { get; private set; }
        public string EventName { get; private set; }
        public EventPriorityType Priority { get; private set; }
        public DateTime Timestamp { get; private set; }
    }
}
