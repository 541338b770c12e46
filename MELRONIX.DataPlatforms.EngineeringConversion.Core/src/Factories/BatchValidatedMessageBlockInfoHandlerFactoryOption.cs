using System.Collections.Generic;
using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.Contracts.Base;
using MELRONIX.DataPlatforms.Contracts.EngineeringConversion;
using MELRONIX.DataPlatforms.EngineeringConversion.Core.Abstractions;

namespace MELRONIX.DataPlatforms.EngineeringConversion.Core.Factories
{
    /// <summary>
    /// What a batch conversion handler is built from; the metric updater may be null.
    /// </summary>
    public class BatchValidatedMessageBlockInfoHandlerFactoryOption
    {
        /// <summary>
        /// Only the metric updater is null-tested by the handler. The others are called directly
        /// whenever the handler needs them.
        /// </summary>
        public BatchValidatedMessageBlockInfoHandlerFactoryOption(ILogger logger,
            IDataFormatManagerServiceClient dataFormatManagerService,
            ISessionBasedEssentialsService sessionBasedEssentialsService,
            ITimestampUtilities timestampUtilities,
            IEngineeringConversionMetricUpdater engineeringConversionMetricUpdater,
            IHandler<IReadOnlyList<IPacketDto>> packetDtoHandler)
        {
            Logger = logger;
            DataFormatManagerService = dataFormatManagerService;
            SessionBasedEssentialsService = sessionBasedEssentialsService;
            TimestampUtilities = timestampUtilities;
            EngineeringConversionMetricUpdater = engineeringConversionMetricUpdater;
            // Receives each batch's packets as one list, and is not called when a batch yields
            // none.
            PacketDtoHandler = packetDtoHandler;
        }

        public ILogger Logger { get; }

        public IDataFormatManagerServiceClient DataFormatManagerService { get; }

        public ISessionBasedEssentialsService SessionBasedEssentialsService { get; }

        /// <summary>
        /// Supplies the midnight from which each logged millisecond time is counted.
        /// </summary>
        public ITimestampUtilities TimestampUtilities { get; }

        public IEngineeringConversionMetricUpdater EngineeringConversionMetricUpdater { get; }

        public IHandler<IReadOnlyList<IPacketDto>> PacketDtoHandler { get; }
    }
}
