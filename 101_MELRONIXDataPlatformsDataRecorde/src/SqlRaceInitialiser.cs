using MELRONIX.DataPlatforms.Abstractions.Logging;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Enumerators;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace;

public class SqlRaceInitialiser
{
  public SqlRaceInitialiser(ILogger logger, string connectionString)
  {
    this.logger = logger;
    this.connectionString = connectionString;
  }

  public SessionManager SessionManager { get; private set; }

  public void Initiate()
  {
    logger.Info("Initializing");
    // The core is initialised only once per process, but every Initiate call still adds a new
    // configuration.
    if (!PRIDETIX.SqlRace.Domain.Core.IsInitialized)
    {
      logger.Info("Initializing SQL Race.");
      PRIDETIX.SqlRace.Domain.Core.LicenceProgramName = "SQLRace";
      PRIDETIX.SqlRace.Domain.Core.Initialize();
      logger.Info("SQL Race Initialized.");
    }


    recordersConfiguration = RecordersConfiguration.GetRecordersConfiguration();
    // A fresh Guid on each call means Stop removes only the most recent registration.
    recorderGuid = Guid.NewGuid();
    recordersConfiguration.AddConfiguration(recorderGuid.Value, "SQLServer", "StreamAPI", connectionString,
                                            connectionString, false);


    // The server is configured before the session manager is created, and its listener is
    // initialised before being started.
    PRIDETIX.SqlRace.Domain.Core.ConfigureServer(true, System.Net.IPEndPoint.Parse("127.0.0.1:7300"));
    SessionManager sessionManager = SessionManager.CreateSessionManager();
    logger.Info("Starting Server Listener at 127.0.0.1:7300.");
    sessionManager.ServerListener.Initialize();
    sessionManager.ServerListener.Start();
    logger.Info("Server Listener started at 127.0.0.1:7300.");
    SessionManager = sessionManager;
  }

  public void Stop()
  {
    if (recorderGuid != null && recordersConfiguration != null)
    {
      recordersConfiguration.RemoveConfiguration(recorderGuid.Value);
    }

    SessionManager?.ServerListener.Stop();
  }

  private readonly ILogger logger;
  private readonly string connectionString;
  private RecordersConfiguration recordersConfiguration;
  private Guid? recorderGuid;
}
