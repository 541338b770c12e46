namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Node.PacketMapping;

/// <summary>
/// Makes the step that maps packet containers to SQL Race DTOs over the context's shared
/// providers, reporting stream and session starts and stops to the session monitor.
/// </summary>
internal class PacketMappingNodeCreator
{
    private readonly ISqlRaceWriterContext context;
    private readonly ISessionCompletionMonitor sessionCompletionMonitor;

    public PacketMappingNodeCreator(ISqlRaceWriterContext context, ISessionCompletionMonitor sessionCompletionMonitor)
    {
        this.context = context;
        this.sessionCompletionMonitor = sessionCompletionMonitor;
    }

    public PacketMappingNode Create()
    {
        return new PacketMappingNode(context, sessionCompletionMonitor);
    }
}
