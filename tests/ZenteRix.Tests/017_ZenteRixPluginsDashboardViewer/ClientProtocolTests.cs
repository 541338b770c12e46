using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;
using ZenteRix.Plugins.Dashboard.Viewer.Communication;
using ZenteRix.Plugins.Dashboard.Viewer.Communication.Messages;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Communication.Messages;

namespace ZenteRix.Tests.P017
{
    public class ClientProtocolTests
    {
        // The dashboard server's format: big-endian Int32 lengths and counts, UTF-8 strings, a type byte before each
        // message of a batch.
        private static void Int32(Stream s, int value)
        {
            var b = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(b, value);
            s.Write(b, 0, 4);
        }

        private static void Bytes(Stream s, byte[] bytes)
        {
            Int32(s, bytes.Length);
            s.Write(bytes, 0, bytes.Length);
        }

        private static void Utf8(Stream s, string text) => Bytes(s, Encoding.UTF8.GetBytes(text));

        /// <summary>
        /// Layout: the session key string, an Int32 count, then that many strings. For example,
        /// Message("S", "a") gives [1]"S" [1] [1]"a".
        /// </summary>
        private static byte[] Message(params string[] strings)
        {
            var m = new MemoryStream();
            Utf8(m, strings[0]);
            // The count leaves out the first string, which is the session key.
            Int32(m, strings.Length - 1);
            for (int i = 1; i < strings.Length; i++)
            {
                Utf8(m, strings[i]);
            }

            return m.ToArray();
        }

        [Fact]
        public void ABatchMessageIsSplitIntoItsMessagesAndTheirParameterDataIsDecoded()
        {
            var batch = new MemoryStream();
            // Batch body: an Int32 message count, then for each message a type byte and a
            // length-prefixed body.
            Int32(batch, 2);
            batch.WriteByte((byte)MessageType.ParameterData);
            // Each entry is name|raw|converted with an optional |timestamp. nEngine has none.
            Bytes(batch, Message("Session1", "vCar|301.5|301.50 km/h|1000", "nEngine|12000|12000 rpm", "vCar|302.0|302.00 km/h|2000"));
            batch.WriteByte((byte)MessageType.ServerStatus);
            var status = new MemoryStream();
            Utf8(status, "Running");
            Bytes(batch, status.ToArray());
            var wire = new MemoryStream();
            // The whole batch is length-prefixed once more on the wire.
            Bytes(wire, batch.ToArray());
            // The stream is rewound so the protocol reads from the first byte.
            wire.Position = 0;

            var protocol = new ClientProtocol();
            var parameterData = new List<ParameterDataMessage>();
            var statuses = new List<string>();
            protocol.DeserializeBatchMessage(new DashboardProtocolStream(wire), (type, sub) =>
            {
                if (type == MessageType.ParameterData)
                    parameterData.Add(protocol.DeserializeParameterDataMessage(sub));
                else if (type == MessageType.ServerStatus)
                    statuses.Add(protocol.DeserializeServerStatusMessage(sub).Status);
            });

            var message = Assert.Single(parameterData);
            Assert.Equal("Session1", message.SessionKey);
            Assert.Equal(2, message.Data.Count);
            // The later vCar entry replaces the earlier one; a missing timestamp stays 0.
            Assert.Equal("302.0", message.Data["vCar"].RawData);
            Assert.Equal("302.00 km/h", message.Data["vCar"].ConvertedValue);
            Assert.Equal(2000, message.Data["vCar"].Timestamp);
            Assert.Equal("Session1", message.Data["nEngine"].SessionKey);
            Assert.Equal(0, message.Data["nEngine"].Timestamp);
            Assert.Equal(new[] { "Running" }, statuses);
        }

        [Fact]
        public void ABatchCountLargerThanItsBytesIsRefused()
        {
            var batch = new MemoryStream();
            // The batch claims 100 messages but its body holds only the 4-byte count.
            Int32(batch, 100);
            var wire = new MemoryStream();
            Bytes(wire, batch.ToArray());
            wire.Position = 0;

            Assert.Throws<IOException>(() => new ClientProtocol().DeserializeBatchMessage(new DashboardProtocolStream(wire), (_, _) => { }));
        }

        [Fact]
        public void AParameterDataEntryWithFewerThanThreePiecesIsRefused()
        {
            // "vCar|301.5" has two pieces: a name and a raw value with no converted value.
            var stream = new DashboardProtocolStream(new MemoryStream(Message("Session1", "vCar|301.5")));

            Assert.Throws<IOException>(() => new ClientProtocol().DeserializeParameterDataMessage(stream));
        }
    }
}
