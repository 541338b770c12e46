/*
 * Common record handed to writers: tagged with a data type, timestamp, session key and data
 * source, and disposable.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto
{
    internal interface ISqlRaceDto : IDisposable
    {
        string DataType { get; }
        long Timestamp { get; }
        string SessionKey { get; }
        string DataSource { get; }
    }
}
