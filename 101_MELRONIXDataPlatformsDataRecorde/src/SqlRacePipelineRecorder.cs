using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.Core.Pipelining.SyncPipelining;
using MELRONIX.DataPlatforms.DataRecorder.Core;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Configs;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Mappers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.SessionManagement;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace;

/// <summary>
/// The recorder over the shared writing pipeline: packet containers pushed into InputPipeline are
/// mapped and written into the SQL Race sessions that the session coordinator opens and ends as
/// the reader's session states change.
/// </summary>
public class SqlRacePipelineRecorder : Module, IRecorder
{
    private readonly ILogger logger;
    private readonly ISqlRaceWriterContext context;
    private readonly SqlRaceSessionCoordinator sessionCoordinator;

    public SqlRacePipelineRecorder(ILogger logger, IReaderModule readerModule, SqlRaceConfiguration sqlRaceConfiguration, WritingConfig writingConfig)
        : base(logger, "SqlRacePipelineRecorder")
    {
        this.logger = logger;
        context = new SqlRaceWriterContextBuilder(logger, sqlRaceConfiguration, writingConfig, readerModule.DataFormatInfoProvider).Build();
        InputPipeline = new SqlRacePipelineBuilder(context).Create();
        var clientSessionWrapperProvider = context.ClientSessionWrapperProvider;
        // Coverage cursors carry no session offset: they are mapped with the local one.
        sessionCoordinator = new SqlRaceSessionCoordinator(readerModule.SessionStateChangeNotifier, clientSessionWrapperProvider, logger,
            readerModule.SessionInfoProvider,
            new SessionDetailUpdater(clientSessionWrapperProvider, context.WritingConfigProvider),
            new SqlRaceSessionStartHandler(clientSessionWrapperProvider, logger, context.WritingConfigProvider, context.SqlRaceSessionConfigProvider,
                context.SessionManagerProvider, context.ConnectionStringAndFilePathGenerator),
            new CoverageCursorUpdater(clientSessionWrapperProvider, new TimestampMapper(TimeZoneInfo.Local.GetUtcOffset(DateTime.Now))),
            context.EndSessionSqlRaceWriter, InputPipeline);
    }

    public SyncPipelineExecutor<IReadOnlyList<IPacketContainer>> InputPipeline { get; }

    public event EventHandler SessionStarted;

    public event EventHandler SessionEnded;

    /// <summary>
    /// The stream key of the latest live main session; empty when none is being recorded.
    /// </summary>
    public string CurrentSessionKey =>
        context.ClientSessionWrapperProvider.GetAllClientSessions()
               .LastOrDefault(x => x.ClientSession is { IsDisposed: false, SessionType: "Session" } &&
                                   x.ClientSession.SessionState == PRIDETIX.SqlRace.Domain.SessionState.Live)
               .SessionKey ?? string.Empty;

    protected override void Initialising()
    {
        logger.Info($"Initialise Recording Module. Version: {typeof(SqlRacePipelineRecorder).Assembly.GetName().Version}");
    }

    protected override Task InitialisingAsync(CancellationToken cancellationToken)
    {
        Initialising();
        return Task.CompletedTask;
    }

    protected override void Starting()
    {
        sessionCoordinator.SessionStarted += SessionCoordinator_SessionStarted;
        sessionCoordinator.SessionFinished += SessionCoordinator_SessionFinished;
        sessionCoordinator.Start();
    }

    /// <summary>
    /// Open sessions are ended by the coordinator before the events are detached.
    /// </summary>
    protected override void Stopping()
    {
        sessionCoordinator.Stop();
        sessionCoordinator.SessionStarted -= SessionCoordinator_SessionStarted;
        sessionCoordinator.SessionFinished -= SessionCoordinator_SessionFinished;
    }

    private void SessionCoordinator_SessionStarted(object sender, EventArgs e)
    {
        SessionStarted?.Invoke(this, e);
    }

    private void SessionCoordinator_SessionFinished(object sender, EventArgs e)
    {
        SessionEnded?.Invoke(this, e);
    }
}
