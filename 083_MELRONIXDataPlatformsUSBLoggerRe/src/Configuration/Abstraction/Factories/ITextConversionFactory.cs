/*
 * Builds a recorder TextConversionDefinition from any conversion info passed through the base
 * conversion interface.
 */
using MELRONIX.DataPlatforms.Contracts.Specification.Entities;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Configuration.Abstraction.Factories;

internal interface ITextConversionFactory
{
    TextConversionDefinition Create(IBaseConversionInfo conversionInfo);
}
