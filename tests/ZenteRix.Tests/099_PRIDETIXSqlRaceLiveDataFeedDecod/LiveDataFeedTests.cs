using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIDETIX.SqlRace.ATLAS.Communication;
using PRIDETIX.SqlRace.DataFeed;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Enumerators;
using PRIDETIX.SqlRace.LiveDataFeedDecoder;
using PRIDETIX_OCS_GENERIC_DATA_INTERFACE;
using Xunit;

namespace ZenteRix.Tests.P099
{
    /// <summary>
    /// A live session on the server's link (098) passes a session's messages to the clients; a
    /// client's decoder (099) takes them into its own live session, which writes the session into
    /// its database; channel data is refused without a licence. A message shorter than the
    /// layout's head is refused by the decoder.
    /// </summary>
    public class LiveDataFeedTests
    {
        [Fact]
        public void ConfigurationSentThroughOneLiveSessionArrivesInTheOthersDatabase()
        {
            var folder = Directory.CreateTempSubdirectory("p099-").FullName;
            string Connection(string name) => $"DbEngine=SQLite;Data Source={Path.Combine(folder, name)};Pooling=False";
            var client = new Decoder();
            var clientLink = new Link(null, false);
            client.SetDecodePath(IntPtr.Zero, Connection("client.ssndb"));
            client.SetCallbackInterface(clientLink);
            client.OnRecordStart(new IntPtr(7), 0);
            var serverLink = new Link(client, true);
            var server = LiveSessionManager.GetInstance().CreateLiveSession(Connection("server.ssndb"), new AtlasCommunication(serverLink, 15));

            var key = Guid.NewGuid();
            server.ProcessData(LiveSessionMessage.CreateSession(key, "Feed", new DateTime(2024, 5, 1), "Session"));
            server.ProcessData(LiveSessionMessage.Configuration(key,
                new ConversionBase[] { RationalConversion.CreateSimple1To1Conversion("speedConversion", "kph", "%5.1f") },
                new[] { new ApplicationGroup("Chassis", "Chassis") },
                new IChannel[] { new Channel(1, "vCar", 10_000_000L, DataType.Signed16Bit, ChannelDataSourceType.Periodic) },
                new ParameterBase[] { new Parameter("vCar:Chassis", "vCar", "car speed", 400, 0, 400, 0, 0, 0xFFFF, 0, "speedConversion", new List<string>(), 1u, "Chassis") },
                Array.Empty<EventDefinition>()));
            var refused = new List<Exception>();
            server.RemoteSessionExceptionEvent += (sender, e) => refused.Add(e.Exception);
            server.ProcessData(LiveSessionMessage.ChannelData(key, 1, 1_000_000_000L, 1, new byte[2]));
            server.StopRecording();

            // No licence here: 105 refuses the channel data, and the live session goes on.
            Assert.IsType<System.Security.Authentication.AuthenticationException>(Assert.Single(refused));
            Assert.Equal(2, serverLink.PrioritySends);
            Assert.Equal(new[] { key.ToString() }, clientLink.ConfigCompleted);
            Assert.Equal(1, clientLink.RecordingsComplete);
            using var loaded = SessionManager.CreateSessionManager().Load(key, Connection("client.ssndb"));
            Assert.Equal("Feed", loaded.Session.Identifier);
            Assert.Contains(loaded.Session.Parameters, p => p.Identifier == "vCar:Chassis");
        }

        [Fact]
        public void AMessageShorterThanTheHeadIsRefused()
        {
            var decoder = new Decoder();
            // A length prefix and 19 bytes: the session key would end past the message.
            var message = BitConverter.GetBytes(19).Concat(new byte[19]).ToArray();

            Assert.Throws<ApplicationException>(() => decoder.HandleMsg(false, message));
        }

        /// <summary>
        /// The data server between the two: what the server's live session sends reaches the
        /// client's decoder as a message from the server.
        /// </summary>
        private sealed class Link : IDataCallbackInterface
        {
            private readonly Decoder client;
            private readonly bool isServer;

            public Link(Decoder client, bool isServer)
            {
                this.client = client;
                this.isServer = isServer;
            }

            public int PrioritySends { get; private set; }

            public List<string> ConfigCompleted { get; } = new List<string>();

            public int RecordingsComplete { get; private set; }

            public bool IsServer() => isServer;

            public void SetStreamID(ushort streamId)
            {
            }

            public void SendMsgToServer(byte[] data) => throw new InvalidOperationException("the client sends nothing");

            public void SendStreamMsgToClients(byte[] data, ushort streamId) => client.HandleMsg(true, data);

            public void SendStreamPriorityMsgToClients(byte[] data, ushort streamId)
            {
                PrioritySends++;
                client.HandleMsg(true, data);
            }

            public void ConfigComplete(string sessionKey) => ConfigCompleted.Add(sessionKey);

            public void RecordingComplete() => RecordingsComplete++;
        }
    }
}
