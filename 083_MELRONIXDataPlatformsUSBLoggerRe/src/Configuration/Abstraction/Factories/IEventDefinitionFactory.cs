/*
 * Maps specification event description info into a recorder EventDefinition, one definition per
 * call.
 */
using MELRONIX.DataPlatforms.Contracts.Specification.Entities;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Configuration.Abstraction.Factories;

internal interface IEventDefinitionFactory
{
    EventDefinition Create(EventDescriptionInfo eventDescriptionInfo);
}
