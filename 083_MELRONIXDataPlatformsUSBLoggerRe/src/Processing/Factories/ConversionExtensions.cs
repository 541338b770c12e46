/*
 * Maps a data status from the engineering conversion contract onto the data recorder's own data
 * status enum, value by value.
 */
using Contract = MELRONIX.DataPlatforms.Contracts.EngineeringConversion.Enumerations.DataStatus;
using DataRecorderCore = MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples.DataStatus;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Factories;

internal static class ConversionExtensions
{
    /// <summary>
    /// Only Ok, Invalid and Error are mapped. Any other value throws ArgumentOutOfRangeException
    /// instead of falling back to a default.
    /// </summary>
    public static DataRecorderCore ConvertDataStatus(this Contract dataStatus) =>
          dataStatus switch
          {
              Contract.Ok => DataRecorderCore.Ok,
              Contract.Invalid => DataRecorderCore.Invalid,
              Contract.Error => DataRecorderCore.Error,
              _ => throw new ArgumentOutOfRangeException(nameof(dataStatus), dataStatus, null)
          };
}
