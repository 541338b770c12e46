/*
 * Holds immutable reader settings. Any constructor argument passed as null falls back to the same
 * default as an omitted one, so null and omission behave alike.
 */
namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Reading.Configs;

public class UsbLoggerReaderConfig
{
    public UsbLoggerReaderConfig(
        string? filePath = null,
        string? dataSource = null,
        bool? createBinDump = false,
        int? quadBatchLength = 10,
        int? delayBetweenQuadBatchesMs = 1,
        int? quadBufferLength = 100,
        int? delayBetweenQuadBuffersMs = 1000)
    {
        FilePath = filePath ?? "";
        // Every buffer the reader produces is stamped with this name, which defaults to
        // "usb_logger".
        DataSource = dataSource ?? "usb_logger";
        CreateBinDump = createBinDump ?? false;
        QuadBatchLength = quadBatchLength ?? 10;
        DelayBetweenQuadBatchesMs = delayBetweenQuadBatchesMs ?? 1;
        QuadBufferLength = quadBufferLength ?? 100;
        DelayBetweenQuadBuffersMs = delayBetweenQuadBuffersMs ?? 1000;
    }

    public bool CreateBinDump { get; }

    public string FilePath { get; }

    public string DataSource { get; }

    /// <summary>
    /// Must not be zero, because the reader takes the frame sequence number modulo this value to
    /// decide when to pause.
    /// </summary>
    public int QuadBatchLength { get; }

    public int DelayBetweenQuadBatchesMs { get; }

    public int QuadBufferLength { get; }

    public int DelayBetweenQuadBuffersMs { get; }
}
