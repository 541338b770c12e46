namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.PacketReaderContainers;

/// <summary>
/// States of a session's readers, in the only order they pass through.
/// </summary>
internal enum SessionPacketReaderContainerState
{
    AwaitingStart,
    Started,
    Stopped
}
