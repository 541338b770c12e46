namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;

/// <summary>
/// Logger handed to the support library that the reader reads through.
/// </summary>
public interface ISupportLibLogger : MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Shared.Abstractions.ILogger
{
}
