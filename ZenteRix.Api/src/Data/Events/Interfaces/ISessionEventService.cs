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
    }
}
