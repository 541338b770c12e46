/*
 * Contract for a service that reads a USB log file, optionally at a given path, under a
 * cancellation token, and raises events when sessions start and stop.
 */
using MELRONIX.DataPlatforms.Abstractions.Services;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Reading.Contracts;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Abstraction;

public interface IUsbLogFileReader : IService
{
    event EventHandler<SessionStartedEventArgs> SessionStarted;

    event EventHandler<SessionStoppedEventArgs> SessionStopped;

    void ReadFile(CancellationToken cancellationToken, string? filePath = null);
}
