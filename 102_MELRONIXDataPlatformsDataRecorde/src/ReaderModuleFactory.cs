/*
 * Creates a ReaderModule from the streaming, packet-reading and stream-reading configuration
 * passed to Create, together with the two loggers held since construction.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Configs;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions;
using MA.Streaming.Abstraction;
using ILogger = MELRONIX.DataPlatforms.Abstractions.Logging.ILogger;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader;

/// <summary>
///     Factory implementation to build a <c>ReaderModule</c> instance.
/// </summary>
public class ReaderModuleFactory : IReaderModuleFactory
{
    /// <summary>
    /// Both loggers are fixed at construction and shared by every module this factory creates.
    /// </summary>
    private readonly ILogger logger;
    private readonly ISupportLibLogger supportLibLogger;

    /// <summary>
    ///     Creates a new instance of <c>ReaderModuleFactory</c>.
    /// </summary>
    /// <param name="logger">Logger instance.</param>
    /// <param name="supportLibLogger">Support library logger instance.</param>
    public ReaderModuleFactory(ILogger logger, ISupportLibLogger supportLibLogger)
    {
        this.logger = logger;
        this.supportLibLogger = supportLibLogger;
    }

    /// <inheritdoc />
    public IReaderModule Create(IStreamingApiConfiguration streamingApiConfiguration, IPacketReadingConfiguration readingConfiguration, IStreamReadingConfig streamReadingConfig)
    {
        // Each call builds a new, separate module with its own support library API and reader
        // manager.
        return new ReaderModule(logger, supportLibLogger, streamingApiConfiguration, readingConfiguration, streamReadingConfig);
    }
}
