namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Factories;

/// <summary>
/// Creates the reader that replays a session's backlog.
/// </summary>
internal interface ICatchUpPacketReaderFactory
{
    ICatchUpPacketReader Create(string dataSource, string sessionKey, IStreamNotifier streamNotifier);
}
