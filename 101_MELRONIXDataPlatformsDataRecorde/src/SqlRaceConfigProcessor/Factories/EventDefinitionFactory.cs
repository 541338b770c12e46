/*
 * Turns a configuration event definition into a SQL Race event definition plus the three
 * conversions the conversion factory creates for it. The event identifier must parse as an int,
 * the conversion names are listed in slot order, and the event priority is translated into the SQL
 * Race priority scale.
 */
using System.Collections.Generic;
using System.Linq;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.SqlRaceConfigProcessor.Factories;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Enumerators;
using EventDefinition = MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration.EventDefinition;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.SqlRaceConfigProcessor.Factories
{
    /// <summary>
    ///     Is responsible for creating <see cref="PRIDETIX.SqlRace.Domain.EventDefinition"/>'s.
    /// </summary>
    internal class EventDefinitionFactory : IEventDefinitionFactory
    {
        private readonly IConversionFactory conversionFactory;

        public EventDefinitionFactory(IConversionFactory conversionFactory)
        {
            this.conversionFactory = conversionFactory;
        }

        public (PRIDETIX.SqlRace.Domain.EventDefinition, IReadOnlyList<ConversionBase>) Create(EventDefinition eventDefinition)
        {
            // int.Parse throws FormatException for a non-numeric identifier and OverflowException
            // outside the int range, so such an identifier fails the whole call.
            var eventId = int.Parse(eventDefinition.Identifier);
            var conversions = conversionFactory.CreateEventConversionBases(eventDefinition);
            // The conversions are returned alongside the definition because the definition refers
            // to them only by name.
            return (new PRIDETIX.SqlRace.Domain.EventDefinition(
                eventId,
                eventDefinition.Description,
                GetPriorityType(eventDefinition.EventPriority),
                conversions.Select(x => x.Name).ToList(),
                eventDefinition.AppName), conversions);
        }

        /// <summary>
        /// The mapping is many-to-one: Low, Normal and Tracking become Low, Fatal and Critical
        /// become Critical, and Urgent and SystemError become High. Any value not listed throws
        /// NotSupportedException.
        /// </summary>
        private static EventPriorityType GetPriorityType(EventPriority priority)
        {
            return priority switch
            {
                EventPriority.Low => EventPriorityType.Low,
                EventPriority.Normal => EventPriorityType.Low,
                EventPriority.High => EventPriorityType.Medium,
                EventPriority.Urgent => EventPriorityType.High,
                EventPriority.Critical => EventPriorityType.Critical,
                // The priorities the stream reader (102) maps its packets to.
                EventPriority.Fatal => EventPriorityType.Critical,
                EventPriority.SystemError => EventPriorityType.High,
                EventPriority.Warning => EventPriorityType.Warning,
                EventPriority.Tracking => EventPriorityType.Low,
                EventPriority.UserInformation => EventPriorityType.Informational,
                _ => throw new System.NotSupportedException($"No map found for event priority {priority}")
            };
        }
    }
}
