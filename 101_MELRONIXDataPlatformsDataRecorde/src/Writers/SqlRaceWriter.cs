using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Writers;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Writers
{
    /// <summary>
    /// Hands each item to the writer of its data type; an item of no known type is not written. A
    /// session end item completes the writing of its session.
    /// </summary>
    internal class SqlRaceWriter : ISqlRaceSessionWriter
    {
        private const string SessionEndDataType = "SqlRaceSessionEnd";

        private readonly Dictionary<string, ISqlRaceWriter> writers;
        private readonly ILogger logger;

        public SqlRaceWriter(ISqlRaceWriter eventWriter, ISqlRaceWriter periodicWriter, ISqlRaceWriter rowWriter,
            ISqlRaceWriter markerWriter, ISqlRaceWriter lapWriter, ISqlRaceWriter errorWriter, ISqlRaceWriter rawCanWriter,
            ISqlRaceWriter synchroWriter, ILogger logger)
        {
            // Keys must equal ISqlRaceDto.DataType exactly, because the default string comparer is
            // ordinal and case-sensitive.
            writers = new Dictionary<string, ISqlRaceWriter>
            {
                { "Event", eventWriter },
                { "Periodic", periodicWriter },
                { "Row", rowWriter },
                { "Marker", markerWriter },
                { "Lap", lapWriter },
                { "Error", errorWriter },
                { "RawCan", rawCanWriter },
                { "Synchro", synchroWriter },
            };
            this.logger = logger;
        }

        public event EventHandler<SqlRaceSessionWritingCompleteEventArgs> SqlRaceSessionWritingComplete;

        /// <summary>
        /// Earliest and latest timestamps of the data items written so far.
        /// </summary>
        public long StartTimestamp { get; private set; } = long.MaxValue;

        /// <summary>
        /// StartTimestamp starts at long.MaxValue and EndTimestamp at long.MinValue, so the first
        /// written item sets both. Until then Start is greater than End.
        /// </summary>
        public long EndTimestamp { get; private set; } = long.MinValue;

        public bool TryWrite(ISqlRaceDto data)
        {
            // The session end item is checked before the lookup because it has no writer. It
            // raises the completion event and leaves the timestamp range unchanged.
            if (data.DataType == SessionEndDataType)
            {
                SqlRaceSessionWritingComplete?.Invoke(this, new SqlRaceSessionWritingCompleteEventArgs(data.SessionKey));
                return true;
            }

            // An unknown data type is logged and reported as not written.
            if (!writers.TryGetValue(data.DataType, out var writer))
            {
                logger.Warning($"No writer for data type {data.DataType}.");
                return false;
            }

            // A write the typed writer declines does not widen the timestamp range.
            if (!writer.TryWrite(data))
            {
                return false;
            }

            StartTimestamp = Math.Min(StartTimestamp, data.Timestamp);
            EndTimestamp = Math.Max(EndTimestamp, data.Timestamp);
            return true;
        }
    }
}
