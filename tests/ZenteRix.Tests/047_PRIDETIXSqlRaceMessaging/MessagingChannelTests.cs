using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PRIDETIX.SqlRace.Messaging;
using PRIDETIX.SqlRace.Messaging.Interface;
using Xunit;

namespace ZenteRix.Tests.P047
{
    public class MessagingChannelTests
    {
        private const int BufferSize = 64 * 1024;

        [Fact]
        public void ClientAndServerExchangeBatchAndRequestOver127001()
        {
            var processor = new Processor(MessageEntityType.HeartBeatMessage, MessageEntityType.SessionStatusRequest);
            using var controller = new MessageChannelController(P056.TcpListenerRecordingTests.FreePort(), GetSerializer, MessageVersion.Version29);
            var server = controller.StartServer(processor, BufferSize);
            var pushed = new BlockingCollection<MessageBase>();
            var client = controller.StartClient("127.0.0.1", pushed.Add, BufferSize, BufferSize);
            try
            {
                Assert.True(client.Available);
                // the supported-messages answer (protocol version 29) decides what the client may send
                Assert.True(client.IsMessageSupported(MessageEntityType.SessionStatusRequest));

                // one-way messages go out batched, as one MessageBatch frame
                client.SendMessage(new TextMessage(MessageEntityType.HeartBeatMessage, "a"));
                client.SendMessage(new TextMessage(MessageEntityType.HeartBeatMessage, "b"));
                client.SendMessage(new TextMessage(MessageEntityType.HeartBeatMessage, "c"));
                client.Flush();
                Assert.True(processor.Batches.TryTake(out var batch, 5000));
                Assert.Equal(new[] { "a", "b", "c" }, batch.Select(m => ((TextMessage)m).Text));

                // a request gets the processor's reply
                var reply = (TextMessage)client.SendAndReceiveMessage(new TextMessage(MessageEntityType.SessionStatusRequest, "status?"));
                Assert.Equal(MessageEntityType.SessionStatusResponse, reply.MessageType);
                Assert.Equal("re: status?", reply.Text);

                // the server can push a one-way message to the connected client
                var clientId = Assert.Single(server.GetConnectedClients()).Key;
                server.SendMessage(clientId, new TextMessage(MessageEntityType.HeartBeatMessage, "push"));
                Assert.True(pushed.TryTake(out var push, 5000));
                Assert.Equal("push", ((TextMessage)push).Text);
            }
            finally
            {
                client.FlushAndClose();
            }
        }

        [Fact]
        public void ClientRefusesTypeTheServerDoesNotSupportAndServerSeesClose()
        {
            var processor = new Processor(MessageEntityType.HeartBeatMessage);
            using var controller = new MessageChannelController(P056.TcpListenerRecordingTests.FreePort(), GetSerializer, MessageVersion.Version29);
            var server = controller.StartServer(processor, BufferSize);
            var closed = new ManualResetEventSlim();
            server.ConnectionClosed += (s, e) => closed.Set();
            var client = controller.StartClient("127.0.0.1", null, BufferSize, BufferSize);

            Assert.Throws<NotSupportedException>(() => client.SendAndReceiveMessage(new TextMessage(MessageEntityType.SessionStatusRequest, "x")));

            client.FlushAndClose();
            Assert.True(closed.Wait(5000));
            Assert.Empty(server.GetConnectedClients());
        }

        [Fact]
        public void ClientChannelReadsAFrameWhoseLengthArrivesInALaterRead()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var endPoint = (IPEndPoint)listener.LocalEndpoint;
            var pushed = new BlockingCollection<MessageBase>();
            var channel = new ClientChannel(new ClientInformation(MessageVersion.Version29, endPoint, pushed.Add), GetSerializer, 5000, 5000, BufferSize, BufferSize);
            try
            {
                var accepted = AcceptWithHandshake(listener);
                channel.ConnectToServer();
                Assert.True(accepted.Wait(5000));
                using var server = accepted.Result;
                var stream = server.GetStream();
                Assert.True(channel.Available);

                // a one-way frame whose flag byte comes in one read and its length and body in the next
                var body = new TextSerializer(MessageEntityType.HeartBeatMessage, MessageVersion.Version29)
                    .Serialize(new TextMessage(MessageEntityType.HeartBeatMessage, "split")).ToBytes();
                stream.Write(new byte[] { 0 }, 0, 1);
                stream.Flush();
                Thread.Sleep(300);
                stream.Write(BitConverter.GetBytes(body.Length), 0, 4);
                stream.Write(body, 0, body.Length);
                stream.Flush();

                Assert.True(pushed.TryTake(out var push, 5000));
                Assert.Equal("split", ((TextMessage)push).Text);
            }
            finally
            {
                channel.FlushAndClose();
                channel.Dispose();
                listener.Stop();
            }
        }

        [Fact]
        public void DisposeWithoutFlushAndCloseClosesTheClientSocket()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var channel = new ClientChannel(new ClientInformation(MessageVersion.Version29, (IPEndPoint)listener.LocalEndpoint, null), GetSerializer, 5000, 5000, BufferSize, BufferSize);
            try
            {
                var accepted = AcceptWithHandshake(listener);
                channel.ConnectToServer();
                Assert.True(accepted.Wait(5000));
                using var server = accepted.Result;

                channel.Dispose();

                // the server sees the connection end
                Assert.Equal(0, server.GetStream().Read(new byte[1], 0, 1));
            }
            finally
            {
                channel.Dispose();
                listener.Stop();
            }
        }

        // version handshake: the client's two bytes, then the server's
        private static System.Threading.Tasks.Task<System.Net.Sockets.TcpClient> AcceptWithHandshake(TcpListener listener)
        {
            return System.Threading.Tasks.Task.Run(() =>
            {
                var client = listener.AcceptTcpClient();
                client.NoDelay = true;
                client.GetStream().ReadTimeout = 5000;
                client.GetStream().ReadExactly(new byte[2], 0, 2);
                client.GetStream().Write(BitConverter.GetBytes((ushort)MessageVersion.Version29), 0, 2);
                return client;
            });
        }

        private static IMessageSerializer GetSerializer(MessageEntityType type, MessageVersion version)
        {
            switch (type)
            {
                case MessageEntityType.SupportedMessagesRequest:
                    return new SupportedMessagesRequestSerializer();
                case MessageEntityType.SupportedMessagesResponse:
                    return new SupportedMessagesResponseSerializer();
                case MessageEntityType.HeartBeatMessage:
                case MessageEntityType.SessionStatusRequest:
                case MessageEntityType.SessionStatusResponse:
                    return new TextSerializer(type, version);
                default:
                    return null;
            }
        }

        private sealed class TextMessage : MessageBase
        {
            public TextMessage(MessageEntityType type, string text) : base(type, Guid.NewGuid())
            {
                Text = text;
            }

            public string Text { get; }
        }

        private sealed class TextSerializer : IMessageSerializer
        {
            private readonly MessageEntityType type;
            private readonly MessageVersion version;

            public TextSerializer(MessageEntityType type, MessageVersion version)
            {
                this.type = type;
                this.version = version;
            }

            public SerializerSelector selector => new SerializerSelector(type, version);

            public DataMessage Serialize(MessageBase message)
            {
                using var stream = new MemoryStream();
                using (var writer = new BinaryWriter(stream))
                {
                    writer.Write(((TextMessage)message).Text);
                }
                return new DataMessage(message.MessageKey, message.MessageType, version, stream.ToArray());
            }

            public MessageBase Deserialize(DataMessage data)
            {
                using var reader = new BinaryReader(new MemoryStream(data.Message));
                return new TextMessage(data.MessageType, reader.ReadString());
            }
        }

        private sealed class Processor : IMessageProcessor
        {
            private readonly MessageEntityType[] supported;

            public Processor(params MessageEntityType[] supported)
            {
                this.supported = supported;
            }

            public BlockingCollection<List<MessageBase>> Batches { get; } = new BlockingCollection<List<MessageBase>>();

            public MessageBase ProcessMessage(Guid clientId, MessageBase message)
            {
                if (message is SupportedMessagesRequest)
                {
                    return new SupportedMessagesResponse(message.MessageKey).OneWay(supported).TwoWay(supported);
                }
                return new TextMessage(MessageEntityType.SessionStatusResponse, "re: " + ((TextMessage)message).Text);
            }

            public void ProcessOneWayMessage(Guid clientId, MessageBase message)
            {
                Batches.Add(new List<MessageBase> { message });
            }

            public void ProcessOneWayMessages(Guid clientId, List<MessageBase> messages)
            {
                Batches.Add(messages);
            }
        }
    }
}
