/*
 * Holds the reading mode for stream reading. The mode is fixed at construction and defaults to
 * Live when none is passed.
 */
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Configs;
namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Configs;

public class StreamReadingConfig : IStreamReadingConfig
{
    public ReadingMode ReadingMode { get; }

    public StreamReadingConfig(ReadingMode readingMode = ReadingMode.Live)
    {
        ReadingMode = readingMode;
    }
}
