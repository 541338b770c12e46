using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Session;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Writers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Writers
{
    /// <summary>
    /// Shared base for writers that write DTOs through a client session: either the one session
    /// the writer was made for, or, in the shared pipeline, the session the provider holds for each
    /// DTO's session key.
    /// </summary>
    internal abstract class BaseSqlRaceWriter : ISqlRaceWriter
    {
        protected readonly ILogger Logger;
        private readonly IClientSessionWrapper clientSessionWrapper;
        private readonly IClientSessionWrapperProvider clientSessionWrapperProvider;

        protected BaseSqlRaceWriter(IClientSessionWrapper clientSessionWrapper, ILogger logger)
        {
            this.Logger = logger;
            this.clientSessionWrapper = clientSessionWrapper;
        }

        protected BaseSqlRaceWriter(IClientSessionWrapperProvider clientSessionWrapperProvider, ILogger logger)
        {
            this.Logger = logger;
            this.clientSessionWrapperProvider = clientSessionWrapperProvider;
        }

        /// <summary>
        /// The session a DTO is written to; null when the provider holds no session for its key.
        /// </summary>
        protected IClientSessionWrapper ClientSessionWrapperFor(ISqlRaceDto data)
        {
            if (clientSessionWrapperProvider == null)
            {
                return clientSessionWrapper;
            }

            return clientSessionWrapperProvider.TryGetClientSession(data.SessionKey, out var wrapper) ? wrapper : null;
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

            if (ClientSessionWrapperFor(dto) == null)
            {
                Logger.Warning($"No session is open for {data.DataType} data of session {data.SessionKey}.");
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
