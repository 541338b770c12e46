using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Session;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;
using PRIDETIX.SqlRace.Domain;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Writers
{
    /// <summary>
    /// Writes one raw CAN frame.
    /// </summary>
    internal class RawCanSqlRaceWriter : BaseSqlRaceWriter
    {
        public RawCanSqlRaceWriter(IClientSessionWrapper clientSessionWrapper, ILogger logger) : base(clientSessionWrapper, logger)
        {
        }

        public RawCanSqlRaceWriter(IClientSessionWrapperProvider clientSessionWrapperProvider, ILogger logger) : base(clientSessionWrapperProvider, logger)
        {
        }

        /// <summary>
        /// Reports true whenever the add returns. The cast from ISqlRaceDto to the typed dto is
        /// left to the base TryWrite&lt;T&gt;.
        /// </summary>
        public override bool TryWrite(ISqlRaceDto data)
        {
            return TryWrite<SqlRaceRawCanDto>(data, dto =>
            {
                // The frame is handed on as given, with no check here: timestamp, CAN type, bus,
                // identifier and payload.
                ClientSessionWrapperFor(dto).AddRawCanData(dto.Timestamp, dto.CanType, dto.CanBus, dto.CanId, dto.Payload);
                return true;
            });
        }
    }
}
