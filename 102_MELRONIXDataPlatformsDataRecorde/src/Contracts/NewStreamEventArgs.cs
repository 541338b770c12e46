/*
 * Event data carrying a stream name together with a packet's submit time, packet type and message
 * id, all set once in the constructor.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Contracts;

internal class NewStreamEventArgs : EventArgs
{
    public NewStreamEventArgs(string streamName, DateTime submitTime, string packetType, ulong messageId)
    {
        StreamName = streamName;
        SubmitTime = submitTime;
        PacketType = packetType;
        MessageId = messageId;
    }

    public string StreamName { get; }

    public DateTime SubmitTime { get; }

    public string PacketType { get; }

    public ulong MessageId { get; }
}
