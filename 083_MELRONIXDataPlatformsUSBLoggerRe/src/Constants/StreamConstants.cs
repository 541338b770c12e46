/*
 * Stream name and data source identifiers shared across the recorder.
 */
namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Constants;

internal static class StreamConstants
{
    public const string StreamName = "USBLogger";
    public const string DataSource = "usb_logger";
}
