/*
 * Builds a recorder from a reader module by passing its session notifier, format info, data feeder
 * and session info into a new SqlRaceRecorderModule. It then wraps the reader and that module
 * together in a SqlRaceRecorder.
 */
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Configs;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace;

public class SqlRaceRecorderFactory : ISqlRaceRecorderFactory
{
  public SqlRaceRecorderFactory(ILogger logger)
  {
    this.logger = logger;
  }

  /// <summary>
  /// initializeSqlRace is passed through and decides whether the new module starts SQL Race during
  /// its own initialisation.
  /// </summary>
  public ISqlRaceRecorder Create(IReaderModule readerModule, WritingConfig writingConfig, bool initializeSqlRace)
  {
    var modules = new List<IModule>();
    var raceRecorderModule = CreateRecorderModule(readerModule.SessionStateChangeNotifier,
                                                  readerModule.DataFormatInfoProvider, readerModule.DataFeeder,
                                                  readerModule.SessionInfoProvider, writingConfig, initializeSqlRace);
    // SqlRaceRecorder picks the recorder module out by type, so list order does not make it run
    // first. The reader module becomes the only entry in the others list.
    modules.Add(readerModule);
    modules.Add(raceRecorderModule);
    return new SqlRaceRecorder(modules, logger);
  }

  private SqlRaceRecorderModule CreateRecorderModule(ISessionStateChangeNotifier sessionStateChangeNotifier,
                                                     IDataFormatInfoProvider dataFormatInfoProvider,
                                                     IDataFeeder dataFeeder,
                                                     ISessionInfoProvider sessionInfoProvider,
                                                     WritingConfig writingConfig, bool initializeSqlRace)
  {
    return new SqlRaceRecorderModule(logger, sessionStateChangeNotifier, dataFormatInfoProvider, dataFeeder,
                                     sessionInfoProvider, writingConfig, initializeSqlRace);
  }

  private readonly ILogger logger;
}
