/*
 * Assembles the SQL Race pipeline. Packet batches pass an input buffer, are mapped to DTOs, pass a
 * second buffer and reach the writer leaf. One SessionCompletionMonitor is shared by the mapping
 * node and the writing-complete bus handler, so stream events and session stops meet in the same
 * tracker. A second handler drops per-session state from four providers when writing of a session
 * stops.
 */
using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Core;
using MELRONIX.DataPlatforms.Core.Pipelining;
using MELRONIX.DataPlatforms.Core.Pipelining.SyncPipelining;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Node.PacketMapping;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Node.SqlRaceWriterNode;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Writers;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining;

internal class SqlRacePipelineBuilder
{
    private readonly ISqlRaceWriterContext context;

    public SqlRacePipelineBuilder(ISqlRaceWriterContext context)
    {
        this.context = context;
    }

    public SyncPipelineExecutor<IReadOnlyList<IPacketContainer>> Create()
    {
        var bus = new MessageBus();
        var bufferCapacity = context.SqlRaceConfigurationProvider.Provide().BufferCapacity;
        // A capacity of 500 gives the bounded channel factory with 500, while 0 or a negative
        // value gives AutoStartBufferFactory. Both buffers come from the same factory.
        IBufferFactory bufferFactory = bufferCapacity > 0
            ? new ChannelBoundedAutoStartBufferFactory(context.Logger, bufferCapacity)
            : new AutoStartBufferFactory(context.Logger);

        var sessionMonitor = new SessionCompletionMonitor(context.EndSessionSqlRaceWriter, context.Logger);
        var packetMappingNode = new PacketMappingNodeCreator(context, sessionMonitor).Create();
        var sqlRaceWriterNode = new SqlRaceWriterNodeCreator(context).Create();

        var executor = PipelineFactory.CreateSync<IReadOnlyList<IPacketContainer>>("SqlRaceProcessingPipeline", bus)
            .Then(new SyncBufferNode<IReadOnlyList<IPacketContainer>>(bufferFactory.Create<IReadOnlyList<IPacketContainer>>("sql_race_input_buffer"), "sql_race_input_buffer"))
            .Then(packetMappingNode)
            .Then(new SyncBufferNode<IReadOnlyList<ISqlRaceDto>>(bufferFactory.Create<IReadOnlyList<ISqlRaceDto>>("sql_race_dto_buffer"), "sql_race_dto_buffer"))
            .ThenLeaf(sqlRaceWriterNode);

        // Writing-complete events go to the monitor, which may still hold back the end until every
        // stream of the session has stopped.
        bus.Subscribe((SqlRaceSessionWritingCompleteEventArgs x) =>
        {
            sessionMonitor.OnSessionStopped(x.SessionKey);
        });

        bus.Subscribe((WritingSessionStopped x) =>
        {
            var sessionKey = x.SessionKey;
            // These are the context's provider instances, the same ones the node creators received
            // through context, so removal clears the entries they hold for this key.
            context.PacketContainerRetryBufferProvider.RemoveRetryBuffer(sessionKey);
            context.ConfigDefinitionRepositoryProvider.RemoveRepository(sessionKey);
            context.ConfigProcessorProvider.RemoveConfigProcessor(sessionKey);
            context.SqlRaceSessionConfigProvider.RemoveSessionConfig(sessionKey);
        });

        return executor;
    }
}
