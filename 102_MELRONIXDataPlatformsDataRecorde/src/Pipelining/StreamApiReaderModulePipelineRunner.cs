/*
 * Connects the converter's events to a recorder's input pipeline through a per-session buffering
 * stage. The constructor builds a new synchronous pipeline whose first node buffers packets per
 * session and whose leaf is the supplied executor. It subscribes that node to the supplied
 * executor's session-started and session-stopped notifications. Run attaches to
 * PacketContainerReady and Stop detaches it.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Pipelining;

using MELRONIX.DataPlatforms.Core.Pipelining;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Pipelining.Node;
using MELRONIX.DataPlatforms.Core.Pipelining.SyncPipelining;

public class StreamApiReaderModulePipelineRunner : IStreamApiReaderModulePipelineRunner
{
    /// <summary>
    /// After construction this field holds the wrapping pipeline, not the constructor argument of
    /// the same name.
    /// </summary>
    private readonly SyncPipelineExecutor<System.Collections.Generic.IReadOnlyList<IPacketContainer>> sqlRacePipelineExecutor;
    private readonly IPacketContainerConverter packetContainerConverter;

    public StreamApiReaderModulePipelineRunner(SyncPipelineExecutor<System.Collections.Generic.IReadOnlyList<IPacketContainer>> sqlRacePipelineExecutor,
        IPacketContainerConverter packetContainerConverter,
        MELRONIX.DataPlatforms.Abstractions.Logging.ILogger logger)
    {
        this.packetContainerConverter = packetContainerConverter;
        var sessionBasedNode = new SessionBasedRunnableBufferNode(logger);
        sqlRacePipelineExecutor.Subscribe<WritingSessionStarted>(sessionBasedNode.StartBuffer);
        sqlRacePipelineExecutor.Subscribe<WritingSessionStopped>(sessionBasedNode.StopBuffer);
        this.sqlRacePipelineExecutor = PipelineFactory.CreateSync<System.Collections.Generic.IReadOnlyList<IPacketContainer>>("StreamApiPipelineRunner")
           .Then(sessionBasedNode)
           .ThenLeaf(sqlRacePipelineExecutor.ToNode());
    }

    public void Run()
    {
        // Calling Run twice adds the handler twice, so each list would then be executed twice.
        packetContainerConverter.PacketContainerReady += this.OnPacketContainerReady;
    }

    private void OnPacketContainerReady(object? sender, System.Collections.Generic.IReadOnlyList<IPacketContainer> e)
    {
        this.sqlRacePipelineExecutor.Execute(e);
    }

    public void Stop()
    {
        this.packetContainerConverter.PacketContainerReady -= this.OnPacketContainerReady;
    }
}
