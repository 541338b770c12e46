/*
 * Contract for building a reader module from the Streaming API settings, the packet reading
 * settings and a stream reading config such as StreamReadingConfig with its reading mode.
 */
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Configs;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions;
using MA.Streaming.Abstraction;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;

public interface IReaderModuleFactory
{
    IReaderModule Create(IStreamingApiConfiguration streamingApiConfiguration, IPacketReadingConfiguration readingConfiguration, IStreamReadingConfig streamReadingConfig);
}
