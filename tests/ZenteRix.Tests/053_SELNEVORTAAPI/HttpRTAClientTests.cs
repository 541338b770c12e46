using System;
using System.Buffers.Binary;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using SELNEVO.RTA.API;
using SELNEVO.RTA.Model;
using SELNEVO.RTA.Model.Data;
using SELNEVO.RTA.Model.Net.Chunks;
using Xunit;

namespace ZenteRix.Tests.P053
{
    public class HttpRTAClientTests
    {
        [Fact]
        public async Task ListsSessions_AndReadsPeriodicData_DecodedAndAsChunks()
        {
            // Two chunks of channel 3: the first Brotli-packed (compression delta +1), the second
            // plain (delta -1); the second starts 1000 after the first and lasts 400 (duration
            // delta -100 from 500).
            var first = new PeriodicDataList { PeriodicData = { new PeriodicData { ChannelId = 3, StartTimestamp = 1000, Interval = 100, Samples = 6, Buffer = ByteString.CopyFrom(new byte[48]) } } };
            var second = new PeriodicDataList { PeriodicData = { new PeriodicData { ChannelId = 3, StartTimestamp = 2000, Interval = 100, Samples = 5, Buffer = ByteString.CopyFrom(new byte[40]) } } };
            var body = new MemoryStream();
            WriteChunk(body, ChunkData.Encode(first, new uint[] { 3 }, Compression.Brotli), 1000, 500, 1);
            WriteChunk(body, ChunkData.Encode(second, new uint[] { 3 }, Compression.None), 1000, -100, -1);

            // Reuses the TCP recorder tests' probe for a port that was just free.
            var port = P056.TcpListenerRecordingTests.FreePort();
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            var serving = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    // Once the listener stops, GetContextAsync throws. Returning then ends the
                    // loop that the test awaits at the end.
                    try { ctx = await listener.GetContextAsync(); } catch (Exception) { return; }
                    var path = ctx.Request.Url.PathAndQuery;
                    byte[] reply = null;
                    // The query string must match the client's request exactly. Any other path
                    // gets a 404, which FindSessionAsync("nope") relies on.
                    if (path == "/rta/v2/sessions/?pageIndex=0&pageSize=0")
                    {
                        ctx.Response.ContentType = "application/json";
                        reply = Encoding.UTF8.GetBytes("{\"sessions\":[{\"identity\":\"s-1\",\"state\":\"stopped\",\"timestamp\":\"2026-01-02T03:04:05+00:00\",\"identifier\":\"Run 1\"}]}");
                    }
                    else if (path == "/rta/v2/sessions/s-1/data/periodic/3?start=1000&end=3000")
                    {
                        ctx.Response.ContentType = "application/vnd.mat.protobuf+chunked";
                        reply = body.ToArray();
                    }
                    else
                    {
                        ctx.Response.StatusCode = 404;
                    }
                    // A 404 carries no body, only its status.
                    if (reply != null)
                        ctx.Response.OutputStream.Write(reply);
                    ctx.Response.Close();
                }
            });

            using (var client = new HttpRTAClient(new Uri($"http://127.0.0.1:{port}/")))
            {
                var page = await client.ListSessionsAsync();
                var session = Assert.Single(page.Sessions);
                Assert.Equal("s-1", session.Identity);
                Assert.Equal(SessionState.STOPPED, session.State);

                var channels = ChannelRangeSet.Of(new ChannelRange(3));
                using (var reader = await client.GetPeriodicDataAsync("s-1", channels, 1000, 3000))
                {
                    Assert.Equal(first, await reader.ReadAsync());
                    Assert.Equal(second, await reader.ReadAsync());
                    // Null marks the end of the chunked stream.
                    Assert.Null(await reader.ReadAsync());
                }

                using (var reader = await client.GetPeriodicDataChunksAsync("s-1", channels, 1000, 3000))
                {
                    var chunk1 = await reader.ReadAsync();
                    var chunk2 = await reader.ReadAsync();
                    Assert.Null(await reader.ReadAsync());
                    // Start 0 + 1000 = 1000 and end 1000 + 500 = 1500. Then start 1000 + 1000 =
                    // 2000 and duration 500 - 100 = 400, so the end is 2400. The deltas accumulate
                    // across chunks.
                    Assert.Equal((1000L, 1500L), (chunk1.StartTime, chunk1.EndTime));
                    Assert.Equal((2000L, 2400L), (chunk2.StartTime, chunk2.EndTime));
                    Assert.Equal(new uint[] { 3 }, chunk2.Data.ChannelIds);
                    // Both chunks decode back to their original lists, whether packed with Brotli
                    // or stored plain.
                    Assert.Equal(first, chunk1.Data.Decode(PeriodicDataList.Parser));
                    Assert.Equal(second, chunk2.Data.Decode(PeriodicDataList.Parser));
                }

                var missing = await Assert.ThrowsAsync<RTAServerException>(() => client.FindSessionAsync("nope"));
                Assert.Equal(HttpStatusCode.NotFound, missing.StatusCode);
            }

            // The listener must stop before the server task is awaited; otherwise its loop waits
            // for another request forever.
            listener.Stop();
            await serving;
        }

        /// <summary>
        /// Frame layout: a 4-byte little-endian header length, the protobuf header, then
        /// PackedLength bytes of packed data.
        /// </summary>
        private static void WriteChunk(Stream body, ChunkData data, long startDelta, long durationDelta, int compressionDelta)
        {
            var header = new ChunkTransferHeader
            {
                ChunkStartTimeDelta = startDelta,
                ChunkDurationDelta = durationDelta,
                ChannelIds = { data.ChannelIds },
                CompressionDelta = compressionDelta,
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
