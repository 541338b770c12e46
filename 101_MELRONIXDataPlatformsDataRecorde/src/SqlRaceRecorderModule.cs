/*
 * Optionally starts SQL Race during initialisation and, when started, runs a session wrapper
 * monitor. The monitor's session started and finished events are re-raised as this module's own.
 * The constructor builds the initialiser and a monitor that uses a thread-safe in-memory
 * repository keyed by string and a session wrapper factory made from the writing config. Stopping
 * stops the monitor, unhooks it, and then shuts SQL Race down only if this module started it.
 */
using System.Reflection;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.Core;
using MELRONIX.DataPlatforms.DataRecorder.Core;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Session;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Configs;
using SELNEVO.Core;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace;

internal class SqlRaceRecorderModule : MELRONIX.DataPlatforms.DataRecorder.Core.Module, ISqlRaceRecorderModule
{
  public SqlRaceRecorderModule(ILogger logger, ISessionStateChangeNotifier sessionStateChangeNotifier,
                               IDataFormatInfoProvider dataFormatInfoProvider,
                               IDataFeeder dataFeeder, ISessionInfoProvider sessionInfoProvider,
                               WritingConfig writingConfig, bool initializeSqlRace) : base(logger,
                                                                                           "SqlRaceRecorderModule")
  {
    // The initialiser is always created, but it is only used when initializeSqlRace is set.
    sqlRaceInitializer = new SqlRaceInitialiser(logger, writingConfig.ConnectionString);
    // The same session state notifier is given both to the monitor and to the wrapper factory it
    // uses.
    sqlRaceSessionWrapperMonitor = new SqlRaceSessionWrapperMonitor(sessionStateChangeNotifier,
                                                                    new ThreadSafeInMemoryRepository<string,
                                                                      ISqlRaceSessionWrapper>(),
                                                                    new SqlRaceSessionWrapperFactory(writingConfig,
                                                                      logger, dataFormatInfoProvider, dataFeeder,
                                                                      sessionStateChangeNotifier), logger,
                                                                    sessionInfoProvider);

    this.logger = logger;
    this.initializeSqlRace = initializeSqlRace;
  }

  public event EventHandler SessionStarted;
  public event EventHandler SessionStopped;
  public SessionKey CurrentSessionKey => sqlRaceSessionWrapperMonitor.CurrentSessionKey;

  protected override void Initialising()
  {
    // Logs the executing assembly's version.
    var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
    logger.Info($"Initialise Recording Module. Version: {version}");

    if (initializeSqlRace)
    {
      sqlRaceInitializer.Initiate();
    }
  }

  /// <summary>
  /// The async path simply runs the synchronous initialisation and returns a completed task.
  /// </summary>
  protected override Task InitialisingAsync(CancellationToken cancellationToken)
  {
    Initialising();
    return Task.CompletedTask;
  }

  protected override void Starting()
  {
    // Subscribing before Start lets events raised during Start reach the handlers.
    sqlRaceSessionWrapperMonitor.SessionFinished += SqlRaceSessionWrapperMonitor_SessionFinished;
    sqlRaceSessionWrapperMonitor.SessionStarted += SqlRaceSessionWrapperMonitor_SessionStarted;
    sqlRaceSessionWrapperMonitor.Start();
  }

  protected override void Stopping()
  {
    // The monitor is stopped before unsubscribing, so events raised while stopping are still
    // relayed.
    sqlRaceSessionWrapperMonitor.Stop();
    sqlRaceSessionWrapperMonitor.SessionFinished -= SqlRaceSessionWrapperMonitor_SessionFinished;
    sqlRaceSessionWrapperMonitor.SessionStarted -= SqlRaceSessionWrapperMonitor_SessionStarted;
    // SQL Race is stopped only when this module was the one that initialised it.
    if (initializeSqlRace)
    {
      sqlRaceInitializer.Stop();
    }
  }

  private void SqlRaceSessionWrapperMonitor_SessionStarted(object sender, EventArgs e)
  {
    SessionStarted?.Invoke(this, e);
  }

  private void SqlRaceSessionWrapperMonitor_SessionFinished(object sender, EventArgs e)
  {
    SessionStopped?.Invoke(this, e);
  }

  private readonly SqlRaceInitialiser sqlRaceInitializer;
  private readonly SqlRaceSessionWrapperMonitor sqlRaceSessionWrapperMonitor;
  private readonly bool initializeSqlRace;
  private readonly ILogger logger;
}
