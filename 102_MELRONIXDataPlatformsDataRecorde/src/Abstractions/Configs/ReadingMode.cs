namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Configs;

/// <summary>
/// Live reads sessions as they are written; LiveWithCatchUp also replays what was written before
/// the reader joined.
/// </summary>
public enum ReadingMode
{
    Live,
    LiveWithCatchUp
}
