/*
 * Defines how messages are decoded from a stream. A header is read first, and its type picks which
 * deserializer reads the body. Each call takes the token source used to stop reading.
 */
using System.IO;
using System.Threading;
using ZenteRix.Plugins.TCPListenerRecorder.Messages;

namespace ZenteRix.Plugins.TCPListenerRecorder.Interfaces
{
    internal interface IServerProtocol
    {
        ConfigMessage DeserializeConfigMessage(Stream input, MessageHeader header, CancellationTokenSource cts);

        DataMessage DeserializeDataMessage(Stream input, MessageHeader header, CancellationTokenSource cts);

        LapMessage DeserializeLapMessage(Stream input, MessageHeader header, CancellationTokenSource cts);

        MessageHeader ReadMessageHeader(Stream input, CancellationTokenSource cts);
    }
}
