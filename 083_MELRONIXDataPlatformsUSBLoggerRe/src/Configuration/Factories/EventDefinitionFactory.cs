/*
 * Builds an EventDefinition from an EventDescriptionInfo. The event's priority is translated from
 * the specification enum, and its three holders W1, W2 and W3 are spread into parallel arrays.
 * Those arrays hold the data types (always String), the format strings, the units and the text
 * conversions. Position 0, 1 or 2 in every array belongs to holder W1, W2 or W3, so the arrays
 * must stay the same length and order.
 */
using MELRONIX.DataPlatforms.Contracts.Specification.Entities;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Configuration.Abstraction.Factories;
using System;
using SpecEventPriority = MELRONIX.DataPlatforms.Contracts.EngineeringConversion.Enumerations.EventPriority;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Configuration.Factories
{
    internal class EventDefinitionFactory : IEventDefinitionFactory
    {
        private readonly ITextConversionFactory textConversionFactory;

        public EventDefinitionFactory(ITextConversionFactory textConversionFactory)
        {
            this.textConversionFactory = textConversionFactory;
        }

        /// <summary>
        /// Each holder's Conversion is read three times, so a null holder or conversion throws
        /// NullReferenceException. Text conversions come from the shared ITextConversionFactory,
        /// which turns non-text conversions into empty definitions.
        /// </summary>
        public EventDefinition Create(EventDescriptionInfo eventDescriptionInfo)
        {
            // The numeric Identifier is used twice, once as text for the id and once as the number.
            return new EventDefinition(
                eventDescriptionInfo.Identifier.ToString(), eventDescriptionInfo.Key, eventDescriptionInfo.Identifier,
                eventDescriptionInfo.AppName, eventDescriptionInfo.Description, GetEventPriority(eventDescriptionInfo.Priority),
                Array.Empty<string>(),
                new[]
                {
                    DataType.String, DataType.String, DataType.String
                },
                new[]
                {
                    eventDescriptionInfo.EventHolderInfoW1.Conversion.FormatString,
                    eventDescriptionInfo.EventHolderInfoW2.Conversion.FormatString,
                    eventDescriptionInfo.EventHolderInfoW3.Conversion.FormatString
                },
                new[]
                {
                    eventDescriptionInfo.EventHolderInfoW1.Conversion.Units,
                    eventDescriptionInfo.EventHolderInfoW2.Conversion.Units,
                    eventDescriptionInfo.EventHolderInfoW3.Conversion.Units
                },
            new[]
            {
                    textConversionFactory.Create(eventDescriptionInfo.EventHolderInfoW1.Conversion),
                    textConversionFactory.Create(eventDescriptionInfo.EventHolderInfoW2.Conversion),
                    textConversionFactory.Create(eventDescriptionInfo.EventHolderInfoW3.Conversion),
            });
        }

        /// <summary>
        /// Maps priority by matching name, except that NORMAL becomes WARNING. A value outside the
        /// six listed cases throws ArgumentOutOfRangeException, which propagates out of Create.
        /// </summary>
        private static EventPriority GetEventPriority(SpecEventPriority eventPriority)
        {
            return eventPriority switch
            {
                SpecEventPriority.NONE => EventPriority.NONE,
                SpecEventPriority.INFORMATIVE => EventPriority.INFORMATIVE,
                SpecEventPriority.CAUTION => EventPriority.CAUTION,
                SpecEventPriority.WARNING => EventPriority.WARNING,
                SpecEventPriority.PREWARNING => EventPriority.PREWARNING,
                SpecEventPriority.NORMAL => EventPriority.WARNING,
                _ => throw new ArgumentOutOfRangeException(nameof(eventPriority), eventPriority, null)
            };
        }
    }
}
