/*
 * Converts an OpenData event definition into the core EventDefinition. Its identifiers, names,
 * groups, format strings and units are copied as they are. Its priority is mapped locally, each
 * data type goes through ConvertDataType, and each text conversion goes through the injected
 * factory.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Factories.Configuration;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Factories.Configuration;

internal class EventDefinitionFactory : IEventDefinitionFactory
{
    private readonly ITextConversionDefinitionFactory textConversionDefinitionFactory;

    public EventDefinitionFactory(ITextConversionDefinitionFactory textConversionDefinitionFactory)
    {
        this.textConversionDefinitionFactory = textConversionDefinitionFactory;
    }

    public EventDefinition Create(MA.Streaming.OpenData.EventDefinition eventDefinition)
    {
        // The conversions list can hold null entries, because the text conversion factory returns
        // null for a conversion with no input or string values, and Select keeps that null. Any
        // data type that ConvertDataType does not map makes this whole call throw.
        return new EventDefinition(
            eventDefinition.Identifier,
            eventDefinition.Name,
            eventDefinition.DefinitionId,
            eventDefinition.ApplicationName,
            eventDefinition.Description,
            ConvertEventPriority(eventDefinition.Priority), eventDefinition.Groups,
            eventDefinition.DataTypes.Select(x => x.ConvertDataType()).ToList(),
            eventDefinition.FormatStrings,
            eventDefinition.Units,
            eventDefinition.Conversions.Select(textConversionDefinitionFactory.Create).ToList());
    }

    /// <summary>
    /// Maps priorities by name, except as noted below.
    /// </summary>
    private static EventPriority ConvertEventPriority(MA.Streaming.OpenData.EventPriority eventPriority)
    {
        switch (eventPriority)
        {
            case MA.Streaming.OpenData.EventPriority.Fatal:
                return EventPriority.Fatal;
            case MA.Streaming.OpenData.EventPriority.SystemError:
                return EventPriority.SystemError;
            case MA.Streaming.OpenData.EventPriority.Tracking:
                return EventPriority.Tracking;
            case MA.Streaming.OpenData.EventPriority.Warning:
                return EventPriority.Warning;
            case MA.Streaming.OpenData.EventPriority.UserInformation:
                return EventPriority.UserInformation;
            // Undefined is mapped to Warning rather than rejected, so an event with no set
            // priority still converts; any other unlisted value throws.
            case MA.Streaming.OpenData.EventPriority.Undefined:
                return EventPriority.Warning;
            default:
                throw new ArgumentOutOfRangeException(nameof(eventPriority), eventPriority, null);
        }
    }
}
