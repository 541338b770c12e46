/*
 * Immutable data message that wraps the raw byte payload received from the client.
 */
namespace ZenteRix.Plugins.TCPListenerRecorder.Messages
{
    internal sealed class DataMessage
    {
        public DataMessage(byte[] dataArray)
        {
            DataArray = dataArray;
        }

        public byte[] DataArray { get; }
    }
}
