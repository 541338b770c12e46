using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Enumerators;
using ZenteRix.Api.Data.Events;
using ZenteRix.Api.Data.Events.Interfaces;

namespace ZenteRix.Client.Platform.Data
{
    /// <summary>
    /// <see cref="IEventDefinition"/> over an event definition of a SQL Race session's configuration.
    /// </summary>
    public sealed class SqlRaceEventDefinition : IEventDefinition
    {
        private readonly EventDefinition definition;

        public SqlRaceEventDefinition(EventDefinition definition)
        {
            this.definition = definition;
        }

        public int EventDefinitionId => definition.EventDefinitionId;

        public string Description => definition.Description;

        public string GroupName => definition.GroupName;

        public EventPriority Priority
        {
            get
            {
                // Each SQL Race priority maps to the one of the same name.
                switch (definition.Priority)
                {
                    case EventPriorityType.High: return EventPriority.High;
                    case EventPriorityType.Medium: return EventPriority.Medium;
                    case EventPriorityType.Low: return EventPriority.Low;
                    case EventPriorityType.Debug: return EventPriority.Debug;
                    // A priority with no counterpart here reads as Unknown instead of failing, so
                    // a new SQL Race value still gives a result.
                    default: return EventPriority.Unknown;
                }
            }
        }
    }
}
