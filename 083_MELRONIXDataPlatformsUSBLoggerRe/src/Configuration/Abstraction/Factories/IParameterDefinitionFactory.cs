/*
 * Maps specification parameter calculation info into a recorder ParameterDefinition, one per call.
 */
using MELRONIX.DataPlatforms.Contracts.Specification.Entities;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Configuration.Abstraction.Factories;

internal interface IParameterDefinitionFactory
{
    ParameterDefinition Create(ParameterCalcInfo parameterCalcInfo);
}
