/*
 * Returns a Log folder under the current user's application data folder, creating it and any
 * missing parent folders first so callers can write into it at once.
 */
namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Abstraction;

public class LoggingDirectoryProvider : ILoggingDirectoryProvider
{
    public string Provide()
    {
        var path = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "DorroTor Applied/UsbLogger/Log");
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        return path;
    }
}
