using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Session;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers;
using PRIDETIX.SqlRace.Domain;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Writers
{
    /// <summary>
    /// Writes laps: a lap whose number the session already holds updates that lap; a new lap that
    /// starts within the debounce period of the last lap written is a bounce of the same trigger and
    /// is not added.
    /// </summary>
    internal class LapSqlRaceWriter : BaseSqlRaceWriter
    {
        private const long NanosecondsPerMillisecond = 1_000_000;
        private readonly long debouncePeriod;
        private long? lastLapStart;

        public LapSqlRaceWriter(IClientSessionWrapper clientSessionWrapper, ILogger logger, int debouncePeriodMilliseconds)
            : base(clientSessionWrapper, logger)
        {
            // Converted to nanoseconds once, e.g. 250 ms gives a period of 250,000,000.
            debouncePeriod = debouncePeriodMilliseconds * NanosecondsPerMillisecond;
        }

        public LapSqlRaceWriter(IClientSessionWrapperProvider clientSessionWrapperProvider, ILogger logger, int debouncePeriodMilliseconds)
            : base(clientSessionWrapperProvider, logger)
        {
            debouncePeriod = debouncePeriodMilliseconds * NanosecondsPerMillisecond;
        }

        public override bool TryWrite(ISqlRaceDto data)
        {
            // Any other dto is refused with false.
            if (data is not ISqlRaceLapDto dto)
            {
                return false;
            }

            try
            {
                var lap = new Lap(dto.Timestamp, dto.LapNumber, dto.TriggerSource, dto.Name, dto.CountForFastestLap);
                // The existence check comes before debouncing, so a lap number already held is
                // always updated, however close in time.
                if (ClientSessionWrapperFor(data).CheckIfLapExists(lap))
                {
                    ClientSessionWrapperFor(data).UpdateLap(lap);
                }
                else if (lastLapStart.HasValue && Math.Abs(dto.Timestamp - lastLapStart.Value) < debouncePeriod)
                {
                    // Math.Abs makes a lap just before the last one bounce too; a bounced lap
                    // leaves lastLapStart unchanged.
                    Logger.Warning($"Lap {dto.Name} at {dto.Timestamp} is within the debounce period of the last lap and is ignored.");
                    return false;
                }
                else
                {
                    ClientSessionWrapperFor(data).AddLapData(lap);
                }

                // Both updates and additions move the debounce reference to this lap's start.
                lastLapStart = dto.Timestamp;
                return true;
            }
            catch (Exception e)
            {
                // A failure leaves lastLapStart unchanged and is reported as false instead of
                // thrown.
                Logger.Error($"Failed to write lap {dto.Name} at {dto.Timestamp}: {e.Message}");
                return false;
            }
        }
    }
}
