/*
 * Maps specification group calculation info into a recorder GroupDefinition, one per call.
 */
using MELRONIX.DataPlatforms.Contracts.Specification.Entities;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Configuration.Abstraction.Factories;

internal interface IGroupDefinitionFactory
{
    GroupDefinition Create(GroupCalcInfo groupCalcInfo);
}
