using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Writers;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Writers
{
    /// <summary>
    /// Hands each item to the writer of its data type; an item of no known type is not written.
    /// </summary>
    internal class SqlRaceWriter : ISqlRaceWriter
    {
        private readonly Dictionary<string, ISqlRaceWriter> writers;
        private readonly ILogger logger;

        public SqlRaceWriter(ISqlRaceWriter eventWriter, ISqlRaceWriter periodicWriter, ISqlRaceWriter rowWriter,
            ISqlRaceWriter markerWriter, ISqlRaceWriter lapWriter, ISqlRaceWriter errorWriter, ISqlRaceWriter rawCanWriter,
            ISqlRaceWriter synchroWriter, ILogger logger)
        {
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

        public bool TryWrite(ISqlRaceDto data)
        {
            if (!writers.TryGetValue(data.DataType, out var writer))
            {
                logger.Warning($"No writer for data type {data.DataType}.");
                return false;
            }

            return writer.TryWrite(data);
        }
    }
}
