namespace PRIDETIX.SqlRace.LiveDataFeedDecoder.Example
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using PRIDETIX.SqlRace.DataFeed;
    using PRIDETIX.SqlRace.Domain;
    using PRIDETIX.SqlRace.Enumerators;

    /// <summary>
    /// Does the data server's part for two decoders: each gets its own database and a link that
    /// passes what it sends to the other. A recording starts on the server's decoder, which is fed
    /// a session's messages and stopped; the session then stands in the client's database.
    /// Argument: the folder for the two databases (a new temporary folder if none).
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// These are session time values. Interval is the vCar sample period and the step used for
        /// laps and the event. For example, lap 2 starts at 1_000_000_000 + 9_000 × 10_000_000 =
        /// 91_000_000_000.
        /// </summary>
        private const long Start = 1_000_000_000L;
        private const long Interval = 10_000_000L;

        private static int Main(string[] args)
        {
            var folder = args.Length > 0 ? args[0] : Directory.CreateTempSubdirectory("live-data-feed-").FullName;
            // A folder passed as an argument may not exist yet. For the new temporary folder this
            // call has no effect.
            Directory.CreateDirectory(folder);
            var serverConnection = Connection(Path.Combine(folder, "server.ssndb"));
            var clientConnection = Connection(Path.Combine(folder, "client.ssndb"));

            var server = DecoderLoadContext.CreateDecoder("server");
            var client = DecoderLoadContext.CreateDecoder("client");
            server.SetDecodePath(IntPtr.Zero, serverConnection);
            // Both links are set before any message is handled, so the server decoder's first
            // outgoing message already reaches the client.
            server.SetCallbackInterface(new ServerLink("server", true) { Other = client });
            client.SetDecodePath(IntPtr.Zero, clientConnection);
            client.SetCallbackInterface(new ServerLink("client", false) { Other = server });

            // Handle 1 is also the handle that ServerLink passes when it starts the client's
            // recording.
            var recording = new IntPtr(1);
            server.OnRecordStart(recording, 0);
            var key = Guid.NewGuid();
            foreach (var message in SessionMessages(key))
            {
                server.HandleMsg(true, Framed(message));
            }

            server.OnRecordStop(recording, 0);

            // Initialization happens only after both decoders have written their databases. The
            // load below reads the session from the client's file.
            Core.Initialize();
            using var loaded = SessionManager.CreateSessionManager().Load(key, clientConnection);
            var session = loaded.Session;
            Console.WriteLine($"In the client's database ({clientConnection}): session {session.Key} \"{session.Identifier}\"");
            Console.WriteLine("  parameters: " + string.Join(", ", session.Parameters.Select(p => p.Identifier)));
            Console.WriteLine("  laps: " + string.Join(", ", session.LapCollection.Select(l => l.Number + " " + l.Name)));
            Console.WriteLine("  events: " + string.Join(", ", session.Events.GetEventData(long.MinValue, long.MaxValue).Select(e => e.TimeStamp + " " + string.Join(" ", e.RawData))));
            Console.WriteLine("  (channel data is refused without a SQL Race licence)");
            return 0;
        }

        /// <summary>
        /// With pooling off, each open gets its own connection to the SQLite file.
        /// </summary>
        private static string Connection(string file) => $"DbEngine=SQLite;Data Source={file};Pooling=False";

        /// <summary>
        /// A message as the data server hands it to a decoder: its length first.
        /// </summary>
        private static byte[] Framed(byte[] message) => BitConverter.GetBytes(message.Length).Concat(message).ToArray();

        private static IEnumerable<byte[]> SessionMessages(Guid key)
        {
            yield return LiveSessionMessage.CreateSession(key, "Live feed example", DateTime.Now, "Session");
            yield return LiveSessionMessage.Configuration(key,
                new ConversionBase[] { RationalConversion.CreateSimple1To1Conversion("speedConversion", "kph", "%5.1f") },
                new[] { new ApplicationGroup("Chassis", "Chassis") },
                new IChannel[] { new Channel(1, "vCar", Interval, DataType.Signed16Bit, ChannelDataSourceType.Periodic) },
                new ParameterBase[] { new Parameter("vCar:Chassis", "vCar", "car speed", 400, 0, 400, 0, 0, 0xFFFF, 0, "speedConversion", new List<string>(), 1u, "Chassis") },
                new[] { new EventDefinition(1, "Top speed", EventPriorityType.Low, new List<string> { "speedConversion" }, "Chassis") });
            yield return LiveSessionMessage.Laps(key, new[] { new Lap(Start, 1, 0, "Out lap", false), new Lap(Start + 9_000 * Interval, 2, 0, "Lap 2", true) });
            // There are ten Signed16Bit samples of 2 bytes each, 20 bytes in all. The values are
            // 0, 10, … 90, at Start + i × Interval.
            yield return LiveSessionMessage.ChannelData(key, 1, Start, 10, Enumerable.Range(0, 10).SelectMany(i => BitConverter.GetBytes((short)(i * 10))).ToArray());
            // The event is at Start + 9 × Interval = 1_090_000_000, the time of the last sample.
            // Its 90.0 matches that sample's value.
            yield return LiveSessionMessage.Events(key, new[] { new Event(1, "Chassis", Start + 9 * Interval, new[] { 90.0 }) });
        }
    }
}
