using SELNEVO.Core;

namespace ZenteRix.Api.Data.Events.Interfaces
{
    /// <summary>
    /// Adds event definitions and events to a composite session.
    /// </summary>
    public interface ISessionEventService
    {
        IEventDefinition AddEventDefinition(CompositeSessionKey key, long timestamp, string description, string groupName,
            EventPriority eventPriority, bool persist);

        bool AddEvent(CompositeSessionKey key, int eventDefinitionId, long timestamp, double[] rawData);

        /// <summary>
        /// A new definition on the loaded session with the key; null when no such session is loaded.
        /// </summary>
        IEventDefinition AddEventDefinition(SessionKey key, string description, string groupName, EventPriority eventPriority, bool persist);

        /// <summary>
        /// Adds the event, with no raw data, to the composite session's session that holds the definition; false when there is none.
        /// </summary>
        bool AddEvent(CompositeSessionKey key, int eventDefinitionId, long timestamp);
    }
}
