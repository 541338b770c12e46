/*
 * Maps the streaming library's data status onto the recorder's core DataStatus, one to one for
 * Valid, Suspect and Invalid.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples;
namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;

internal static class DataStatusExtension
{
    public static DataStatus ToCoreDataStatus(this MA.Streaming.OpenData.DataStatus dataStatus)
    {
        switch (dataStatus)
        {
            case MA.Streaming.OpenData.DataStatus.Valid:
                return DataStatus.Valid;
            case MA.Streaming.OpenData.DataStatus.Suspect:
                return DataStatus.Suspect;
            case MA.Streaming.OpenData.DataStatus.Invalid:
                return DataStatus.Invalid;
            default:
                // Any other value throws instead of being given a default status.
                throw new ArgumentOutOfRangeException(nameof(dataStatus), dataStatus, null);
        }
    }
}
