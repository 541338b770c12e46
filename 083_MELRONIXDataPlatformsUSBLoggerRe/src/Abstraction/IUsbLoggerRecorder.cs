/*
 * Contract for the assembled recorder service: it exposes its SQL Race recorder, log file reader
 * and progress updater, and raises events when cfg or pgv processing fails for a session.
 */
using MELRONIX.DataPlatforms.Contracts.Specification.Entities;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;
using MELRONIX.DataPlatforms.Abstractions.Services;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Abstraction;

public interface IUsbLoggerRecorder : IService
{
    event EventHandler<SessionCfgProcessingFailedEventArgs> CfgProcessingFailed;

    event EventHandler<SessionPgvProcessingFailedEventArgs> PgvProcessingFailed;

    ISqlRaceRecorder SqlRaceRecorder { get; }

    IUsbLogFileReader UsbLogFileReader { get; }

    IProgressUpdater ProgressUpdater { get; }
}
