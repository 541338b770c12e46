namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Configs;

/// <summary>
/// How the reader reads the stream.
/// </summary>
public interface IStreamReadingConfig
{
    ReadingMode ReadingMode { get; }
}
