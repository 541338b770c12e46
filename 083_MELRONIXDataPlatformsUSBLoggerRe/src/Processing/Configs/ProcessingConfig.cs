#region

using MELRONIX.DataPlatforms.QuadDecoder.Core.Configs;

#endregion

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Configs;

/// <summary>
///     Initialises a new instance of the <see cref="ProcessingConfig" /> class.
/// </summary>
public class ProcessingConfig(
    int? numberWritingUnit = null,
    int? numberProcessingUnit = null,
    BatchDecodingLevel? batchingLevel = null,
    bool? createBinDump = false)
{

    /// <summary>
    ///     Determines the batching level for the PreDb MessageProcessor.
    ///     Increasing the batching level might provide better performance but results in higher memory usage.
    /// </summary>
    public BatchDecodingLevel BatchingLevel { get; } = batchingLevel ?? BatchDecodingLevel.Medium;

    /// <summary>
    ///     Number of processing units used by PreDbExporter
    /// </summary>
    public int NumberProcessingUnit { get; } = numberProcessingUnit ?? 4;

    /// <summary>
    ///     Number of writing units (file/tcp connections) used by PreDbExporter
    /// </summary>
    public int NumberWritingUnit { get; } = numberWritingUnit ?? 8;

    /// <summary>
    ///     Determines whether or not to generate Pre-Db bin dump.
    /// </summary>
    public bool CreateBinDump { get; } = createBinDump ?? false;
}
