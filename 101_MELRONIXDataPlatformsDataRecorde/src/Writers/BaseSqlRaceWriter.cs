using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Session;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Writers;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Writers
{
    /// <summary>
    /// Shared base for writers that write DTOs through one client session. It holds the session
    /// wrapper and logger for subclasses.
    /// </summary>
    internal abstract class BaseSqlRaceWriter : ISqlRaceWriter
    {
        protected readonly ILogger Logger;
        protected readonly IClientSessionWrapper ClientSessionWrapper;

        protected BaseSqlRaceWriter(IClientSessionWrapper clientSessionWrapper, ILogger logger)
        {
            this.Logger = logger;
            this.ClientSessionWrapper = clientSessionWrapper;
        }

        /// <summary>
        /// Each subclass decides which DTOs it handles and what the returned bool reports.
        /// </summary>
        public abstract bool TryWrite(ISqlRaceDto data);

        /// <summary>
        /// Writes a DTO of the given type with the given write; another DTO is not written, and a
        /// failed write is logged and reported as not written.
        /// </summary>
        protected bool TryWrite<TDto>(ISqlRaceDto data, Func<TDto, bool> write) where TDto : ISqlRaceDto
        {
            if (data is not TDto dto)
            {
                return false;
            }

            try
            {
                return write(dto);
            }
            catch (Exception e)
            {
                Logger.Error($"Failed to write {data.DataType} data at {data.Timestamp}: {e.Message}");
                return false;
            }
        }
    }
}
