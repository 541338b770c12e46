/*
 * Exposes, through one session-specific contract, a read-only property for each repository a
 * session uses, so callers obtain the CAN, channel stream, configuration, event, lap, map, marker,
 * scalar, session, row and statistics repositories from the same object.
 */
using PRIDETIX.SqlRace.Domain.Interfaces;
using PRIDETIX.SqlRace.Domain.Repositories.CAN;
using PRIDETIX.SqlRace.Domain.Repositories.ChannelData;
using PRIDETIX.SqlRace.Domain.Repositories.Configuration;
using PRIDETIX.SqlRace.Domain.Repositories.Events;
using PRIDETIX.SqlRace.Domain.Repositories.Interfaces;
using PRIDETIX.SqlRace.Domain.Repositories.Laps;
using PRIDETIX.SqlRace.Domain.Repositories.Maps;
using PRIDETIX.SqlRace.Domain.Repositories.ScalarData;
using PRIDETIX.SqlRace.Domain.Repositories.Sessions;
using PRIDETIX.SqlRace.Domain.Repositories.SlowRowData;
using PRIDETIX.SqlRace.Domain.Repositories.Statistics;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl
{
    /// <summary>
    /// PoC of how to use design pattern for repositories.
    /// </summary>
    internal interface ISessionSpecificRepositoryFactory : ISessionSpecific
    {
        ICanDataRepository CanDataRepository { get; }

        IChannelDataStreamRepository ChannelDataStreamRepository { get; }

        ISessionConfigurationRepository SessionConfigurationRepository { get; }

        IEventRepository EventRepository { get; }
        
        ILapRepository LapRepository { get; }
        
        /// <summary>
        /// The map repository and the lap map repository share the generic IMapRepository contract,
        /// typed by MapBase here and by LapMapBase below, so each holds only its own kind of map.
        /// </summary>
        IMapRepository<MapBase> MapRepository { get; }
        
        IMapRepository<LapMapBase> LapMapRepository { get; }
        
        /// <summary>
        /// Markers go through the general IItemRepository contract rather than an interface of
        /// their own.
        /// </summary>
        IItemRepository<Marker> MarkerRepository { get; }
 
        IScalarDataDefinitionRepository ScalarDataDefinitionRepository  { get; }

        ISessionRepository SessionRepository { get; }

        IRowDefinitionRepository RowDefinitionRepository { get; }

        IStatisticsRepository StatisticsRepository { get; }
    }
}
