using MELRONIX.DataPlatforms.Abstractions;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Utilities;

/// <summary>
/// Midnight of the given time's own day, at its own offset.
/// </summary>
public class TimestampUtilities : ITimestampUtilities
{
    public DateTimeOffset GetDateTimeOffsetAtMidnight(DateTimeOffset dateTimeOffset)
    {
        return new DateTimeOffset(dateTimeOffset.Date, dateTimeOffset.Offset);
    }
}
