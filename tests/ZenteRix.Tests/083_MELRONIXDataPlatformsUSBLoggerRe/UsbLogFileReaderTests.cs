using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Contracts.Base;
using MELRONIX.DataPlatforms.Contracts.EngineeringConversion.Enumerations;
using MELRONIX.DataPlatforms.Core;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Configs;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Buffers;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Utilities;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Reading.Configs;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Reading.Readers;
using Xunit;
using TestLogger = ZenteRix.Tests.P102.TestLogger;

namespace ZenteRix.Tests.P083
{
    /// <summary>
    /// A logger file the test writes is read frame by frame: a frame of another data version or
    /// of no quads is skipped, a valid frame's quads go on as one packet buffer with each 16-bit
    /// word's bytes swapped and the frame's sequence number, and the session ends with a stop
    /// buffer.
    /// </summary>
    public class UsbLogFileReaderTests
    {
        /// <summary>
        /// A logger file holds three frames. The first two are invalid and are skipped. The third
        /// carries one quad, which becomes one packet, and a stop buffer follows it.
        /// </summary>
        [Fact]
        public void FramesAreDecodedIntoPacketBuffersAndInvalidFramesAreSkipped()
        {
            var folder = Directory.CreateTempSubdirectory("p083-").FullName;
            var file = Path.Combine(folder, "log42.bin");
            // One quad is 142 bytes. Each byte holds its own index, so swapped pairs can be read
            // back: bytes 140 and 141 come out as 141 and 140.
            var quad = Enumerable.Range(0, 142).Select(i => (byte)i).ToArray();
            using (var stream = File.Create(file))
            {
                // This frame has version 2, so it is skipped.
                stream.Write(Header(version: 2, quads: 0));
                // This frame has version 1 but no quads, so it is skipped too. Both skips log an
                // error, which the assertion at the end counts.
                stream.Write(Header(version: 1, quads: 0));
                // The only valid frame is the third one in the file. The packet id of 3 asserted
                // below comes from this frame.
                stream.Write(Header(version: 1, quads: 1));
                stream.Write(quad);
            }

            var logger = new TestLogger();
            var received = new ConcurrentQueue<DataBuffer>();
            var consumer = new Collector(received);
            // The disk-backed decorator wraps an auto-start buffer, which hands each list on to
            // the collector. That is why the test waits for it below instead of reading it at
            // once.
            using var buffer = new DiskBackedBufferDecorator<IReadOnlyList<DataBuffer>>(
                new AutoStartBuffer<IReadOnlyList<DataBuffer>>(logger, "p083", null, consumer), logger, 100, Path.Combine(folder, "cache"));
            var writingConfig = new WritingConfig(sessionIdentifierText: "Run");
            var reader = new BufferedUsbLogFileReader(logger, new UsbLoggerReaderConfig(dataSource: "usb"), new TimestampUtilities(), writingConfig, buffer);
            string started = null;
            reader.SessionStarted += (_, e) => started = e.Identifier;

            reader.ReadFile(CancellationToken.None, file);

            // Two buffers are expected: the packet and the stop buffer. The wait allows up to 30
            // s.
            Assert.True(SpinWait.SpinUntil(() => received.Count == 2, 30000));
            var (packet, stop) = (received.First(), received.Last());
            // The session identifier is the configured text, an underscore, and the file name
            // without extension: "Run" and "log42.bin" give "Run_log42".
            Assert.Equal("Run_log42", started);
            Assert.Equal("log42", writingConfig.SessionDetails["USB Logger Bin File Name"]);
            Assert.Equal((RecordDataType.PACKET, 3UL, "usb"), (packet.RecordDataType, packet.PackageId, packet.DataSource));
            // The quad's first bytes 0, 1, 2, 3 come out as 1, 0, 3, 2, because the two bytes of
            // each 16-bit word are swapped.
            Assert.Equal(new byte[] { 1, 0, 3, 2 }, packet.Buffer.Take(4));
            Assert.Equal((byte)140, packet.Buffer[141]);
            Assert.Equal(RecordDataType.STOP_RECORDING_SESSION, stop.RecordDataType);
            Assert.Equal(packet.SessionKey, stop.SessionKey);
            Assert.Equal(2, logger.Lines.Count(x => x.StartsWith("ERROR")));
        }

        /// <summary>
        /// A frame header is 6 bytes. Bytes 0-1 hold the version, most significant byte first, then
        /// come two zero bytes, then the quad count in bytes 4-5. Version 1 with 1 quad gives 0, 1,
        /// 0, 0, 0, 1.
        /// </summary>
        private static byte[] Header(ushort version, ushort quads) =>
            new[] { (byte)(version >> 8), (byte)version, (byte)0, (byte)0, (byte)(quads >> 8), (byte)quads };

        /// <summary>
        /// The collector flattens each list it consumes into the queue, keeping the order of the
        /// buffers.
        /// </summary>
        private sealed class Collector(ConcurrentQueue<DataBuffer> received) : IBufferConsumer<IReadOnlyList<DataBuffer>>
        {
            public Task Consume(IReadOnlyList<DataBuffer> item)
            {
                foreach (var buffer in item)
                {
                    received.Enqueue(buffer);
                }

                return Task.CompletedTask;
            }
        }
    }
}
