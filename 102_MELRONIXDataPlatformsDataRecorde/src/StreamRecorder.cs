/*
 * Wires a reader module to a recorder by building a pipeline runner from the recorder's input
 * pipeline and the reader's packet converter. Start and Stop attach and detach that runner.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Pipelining;
using ILogger = MELRONIX.DataPlatforms.Abstractions.Logging.ILogger;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader;

public class StreamRecorder : IStreamRecorder
{
    private readonly StreamApiReaderModulePipelineRunner streamApiReaderModulePipelineRunner;

    public StreamRecorder(ILogger logger, IReaderModule readerModule, IRecorder writerModule)
    {
        // The cast throws InvalidCastException unless readerModule is a ReaderModule.
        var apiReaderModule = (ReaderModule)readerModule;
        streamApiReaderModulePipelineRunner = new StreamApiReaderModulePipelineRunner(writerModule.InputPipeline, apiReaderModule.PacketContainerConverter, logger);
    }

    public void Start() => streamApiReaderModulePipelineRunner.Run();

    public void Stop() => streamApiReaderModulePipelineRunner.Stop();
}
