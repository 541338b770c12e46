/*
 * Supplies the directory path used for log output through Provide.
 */
namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Abstraction;

public interface ILoggingDirectoryProvider
{
    string Provide();
}
