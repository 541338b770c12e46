/*
 * Contract that accepts processing pipelines and hands one back through Provide. Each pipeline is
 * a synchronous executor over read-only lists of packet containers.
 */
using MELRONIX.DataPlatforms.Core.Pipelining.SyncPipelining;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using System.Collections.Generic;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.Core.Buffers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Configs;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers
{
    internal interface ISqlRaceProcessingPipelineProvider
    {
        void AddProcessingPipeine(SyncPipelineExecutor<IReadOnlyList<IPacketContainer>> processingPipeline);
        /// <summary>
        /// The implementation decides which of the added pipelines is returned.
        /// </summary>
        SyncPipelineExecutor<IReadOnlyList<IPacketContainer>> Provide();
    }
}
