/*
 * Creates a StreamRecorder for each reader and recorder pair, passing along the logger given at
 * construction.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader;

using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;

public class StreamRecorderFactory : IStreamRecorderFactory
{
    private readonly MELRONIX.DataPlatforms.Abstractions.Logging.ILogger logger;

    public StreamRecorderFactory(MELRONIX.DataPlatforms.Abstractions.Logging.ILogger logger)
    {
        this.logger = logger;
    }

    public IStreamRecorder Create(IReaderModule readerModule, IRecorder recorderModule)
    {
        // Each call returns a new recorder, and nothing is cached.
        return new StreamRecorder(this.logger, readerModule, recorderModule);
    }
}
