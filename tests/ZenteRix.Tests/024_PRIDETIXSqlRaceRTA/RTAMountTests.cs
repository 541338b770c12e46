using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Google.Protobuf;
using Newtonsoft.Json;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Domain.MountedSessions;
using PRIDETIX.SqlRace.RTA;
using SELNEVO.Configuration;
using SELNEVO.Configuration.Builder;
using SELNEVO.Configuration.Json;
using SELNEVO.Core;
using SELNEVO.RTA.Model.Data;
using SELNEVO.RTA.Model.Net.Chunks;
using Xunit;

namespace ZenteRix.Tests.P024
{
    /// <summary>
    /// A remote RTA session served by a responder on 127.0.0.1 (session, JSON configuration and
    /// chunked periodic data, as 053's client asks for them) is mounted through 024 as a SQL Race
    /// session with its lap, and a parameter's samples are read back through a parameter data
    /// access.
    /// </summary>
    public class RTAMountTests
    {
        /// <summary>
        /// Times are in nanoseconds: the session starts at 1 s, and samples are 10 ms apart.
        /// </summary>
        private const long Start = 1_000_000_000L;
        private const long Interval = 10_000_000L;

        [Fact]
        public async Task RemoteSession_IsMounted_AndAParameterIsReadBack()
        {
            // The listener comes back already started; the serving task ends once the listener is
            // stopped.
            var listener = ServeSession("s-1", out var serving);
            try
            {
                Core.Initialize();
                using var manager = RTASessionManager.Open(new Uri(listener.Prefixes.Single()));
                using var clientSession = await manager.OpenSessionAsync(SessionKey.NewKey(), "s-1", default);
                await clientSession.WaitForConfiguration();
                // The service gave no lap markers: the mount starts the one lap at the session's start.
                Assert.Equal(Start, Assert.Single(clientSession.Session.LapCollection).StartTime);

                using var pda = clientSession.Session.CreateParameterDataAccess("vCar:Chassis");
                pda.GoTo(Start);
                var values = pda.GetNextSamples(10);
                // Sample i was written as the short i * 10, so it reads back as 0, 10, ... 90.
                // Data can hold more slots than were filled, so only SampleCount of them are
                // compared.
                Assert.Equal(Enumerable.Range(0, 10).Select(i => i * 10.0), values.Data.Take(values.SampleCount));
            }
            finally
            {
                // Stopping makes GetContextAsync throw, which ends the serving loop; awaiting it
                // lets the responder finish before the test returns.
                listener.Stop();
                await serving;
            }
        }

        [Fact]
        public void RowOfTwoChannels_IsReadBackPerChannel()
        {
            var app = new ApplicationBuilder("Chassis");
            // Row channels have no interval. Each one takes two bytes of a row, in the order the
            // row lists its channel ids.
            app.Channels.Add(new ChannelBuilder(7, 0, DataType.Signed16Bit, ChannelDataSource.RowData));
            app.Channels.Add(new ChannelBuilder(8, 0, DataType.Signed16Bit, ChannelDataSource.RowData));
            var mount = new RTAMountedSession(new SELNEVO.RTA.Model.Session("s-1", SELNEVO.RTA.Model.SessionState.STOPPED, DateTimeOffset.UnixEpoch, "Run 1"));
            IRTAMountedSessionAccess access = mount;
            access.AddConfiguration(MountedConfiguration.FromConfiguration("cfg-1", "json", null, app.BuildConfiguration()));
            // Offset 0 binds cfg-1 so that the ids in a row are the configuration's own channel
            // ids.
            access.BindConfiguration(new[] { KeyValuePair.Create("cfg-1", 0u) });

            // One row holds channel 7 (value 1) then channel 8 (value 2).
            access.AddRowData(new RowData { ChannelIds = { 7, 8 }, Timestamp = Start, Buffer = ByteString.CopyFrom(1, 0, 2, 0) }, 0);

            // Reading channel 8 must give the second two-byte slice of the row: 2 as a
            // little-endian 16-bit value is { 2, 0 }.
            var reader = mount.ReadPagedData(8, ReadDirection.Forward, null, null).Single().Read(ReadDirection.Forward);
            Assert.True(reader.Next());
            var sample = new byte[2];
            // One Signed16Bit sample takes two bytes, which is the count expected back.
            Assert.Equal(2, reader.CopyRawSamples(sample, 0, 1));
            Assert.Equal(new byte[] { 2, 0 }, sample);
        }

        /// <summary>
        /// Serves on 127.0.0.1, as a data service does, the list of one stopped session "Run 1" of the identity given, the
        /// session, its JSON configuration and its chunked periodic data (vCar:Chassis: 0, 10, ... 90 every 10 ms from 1 s);
        /// the listener is given started, its one prefix the service's address.
        /// </summary>
        internal static HttpListener ServeSession(string identity, out Task serving)
        {
            var configJson = ConfigurationJson();
            // Ten shorts from BitConverter in machine byte order make 20 bytes: 0, 10, ... 90.
            var samples = Enumerable.Range(0, 10).SelectMany(i => BitConverter.GetBytes((short)(i * 10))).ToArray();
            // Samples must agree with the buffer: 10 samples of 2 bytes at one per Interval.
            var data = new PeriodicDataList { PeriodicData = { new PeriodicData { ChannelId = 7, StartTimestamp = Start, Interval = Interval, Samples = 10, Buffer = ByteString.CopyFrom(samples) } } };
            var chunk = ChunkData.Encode(data, new uint[] { 7 }, Compression.None);
            // The end time is Start + 10 * Interval = 1_100_000_000, just past the last sample at
            // 1_090_000_000. Binding cfg-1 at offset 0 makes the client fetch
            // /rta/v2/configs/cfg-1.
            var session = $"{{\"identity\":\"{identity}\",\"state\":\"stopped\",\"timestamp\":\"2026-01-02T03:04:05+00:00\",\"identifier\":\"Run 1\"," +
                $"\"timeRange\":{{\"startTime\":{Start},\"endTime\":{Start + 10 * Interval}}},\"configBindings\":[{{\"identifier\":\"cfg-1\",\"channelOffset\":0}}]}}";

            var listener = new HttpListener();
            // HttpListener prefixes must end with "/". The port comes from the shared helper.
            listener.Prefixes.Add($"http://127.0.0.1:{P056.TcpListenerRecordingTests.FreePort()}/");
            listener.Start();
            serving = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    // GetContextAsync throws once the listener is stopped; returning then ends the
                    // serving task.
                    try { ctx = await listener.GetContextAsync(); } catch (Exception) { return; }
                    var path = ctx.Request.Url.AbsolutePath;
                    byte[] reply = null;
                    // The session list and the single session both use trailing slashes. The list
                    // wraps the same session JSON in "sessions".
                    if (path == "/rta/v2/sessions/" || path == $"/rta/v2/sessions/{identity}/")
                    {
                        ctx.Response.ContentType = "application/json";
                        reply = Encoding.UTF8.GetBytes(path == "/rta/v2/sessions/" ? $"{{\"sessions\":[{session}]}}" : session);
                    }
                    else if (path == "/rta/v2/configs/cfg-1")
                    {
                        ctx.Response.ContentType = "application/vnd.mat.config+json";
                        reply = Encoding.UTF8.GetBytes(configJson);
                    }
                    else if (path.StartsWith($"/rta/v2/sessions/{identity}/data/periodic/"))
                    {
                        ctx.Response.ContentType = "application/vnd.mat.protobuf+chunked";
                        var body = new MemoryStream();
                        WriteChunk(body, chunk, Start, 10 * Interval);
                        reply = body.ToArray();
                    }
                    else
                    {
                        // Unknown paths get a 404 with no body.
                        ctx.Response.StatusCode = 404;
                    }
                    if (reply != null)
                        ctx.Response.OutputStream.Write(reply);
                    // Closing the response sends it; the client would otherwise wait for it.
                    ctx.Response.Close();
                }
            });
            return listener;
        }

        /// <summary>
        /// The configuration, in the JSON form the converter writes: periodic channel 7 at
        /// Interval, read by parameter vCar:Chassis.
        /// </summary>
        private static string ConfigurationJson()
        {
            var app = new ApplicationBuilder("Chassis");
            app.Channels.Add(new ChannelBuilder(7, Interval, DataType.Signed16Bit, ChannelDataSource.Periodic));
            var speed = new ParameterBuilder("vCar:Chassis", "vCar", "Car speed");
            speed.ChannelIds.Add(7);
            app.ChildParameters.Add(speed);
            var serializer = new JsonSerializer();
            serializer.Converters.Add(new ConfigurationJsonConverter());
            using var text = new StringWriter();
            serializer.Serialize(text, app.BuildConfiguration());
            return text.ToString();
        }

        /// <summary>
        /// One frame holds a 4-byte little-endian header length, the protobuf header, and then the
        /// packed bytes. The header carries the packed length, so only the header needs a prefix.
        /// The start and duration are given as deltas, here Start and 10 * Interval.
        /// </summary>
        private static void WriteChunk(Stream body, ChunkData data, long startDelta, long durationDelta)
        {
            var header = new ChunkTransferHeader
            {
                ChunkStartTimeDelta = startDelta,
                ChunkDurationDelta = durationDelta,
                ChannelIds = { data.ChannelIds },
                UnpackedLength = data.UnpackedLength,
                PackedLength = data.Packed.Length,
            };
            var headerBytes = header.ToByteArray();
            var prefix = new byte[4];
            BinaryPrimitives.WriteInt32LittleEndian(prefix, headerBytes.Length);
            body.Write(prefix);
            body.Write(headerBytes);
            body.Write(data.Packed.Span);
        }
    }
}
