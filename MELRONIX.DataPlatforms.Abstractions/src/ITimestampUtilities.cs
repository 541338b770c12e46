using System;

namespace MELRONIX.DataPlatforms.Abstractions
{
    /// <summary>
    /// Time helpers shared by the decoders: logged times count from midnight of the day of
    /// recording.
    /// </summary>
    public interface ITimestampUtilities
    {
        DateTimeOffset GetDateTimeOffsetAtMidnight(DateTimeOffset dateTimeOffset);
    }
}
