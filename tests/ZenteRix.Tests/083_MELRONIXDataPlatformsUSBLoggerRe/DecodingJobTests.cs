using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Contracts.EngineeringConversion;
using MELRONIX.DataPlatforms.Contracts.MessageValidator.Entities;
using MELRONIX.DataPlatforms.Contracts.QuadDecoder.Entities;
using MELRONIX.DataPlatforms.Contracts.Specification.Entities;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Configs;
using MELRONIX.DataPlatforms.QuadDecoder.Core.Configs;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Abstraction;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Configs;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Handlers;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Utilities;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Reading.Configs;
using Xunit;
using CollectingHandler = ZenteRix.Tests.P102.CollectingHandler;
using TestLogger = ZenteRix.Tests.P102.TestLogger;

namespace ZenteRix.Tests.P083
{
    /// <summary>
    /// A logger file holding a config quad and a row quad goes through the pipeline the builder
    /// wires: the session's CFG and PGV (written by the test) are turned into its configuration,
    /// and the row's raw words into engineering values at the logged time; the session then ends.
    /// </summary>
    public class DecodingJobTests
    {
        [Fact]
        public void LoggedRowIsDecodedToEngineeringValuesAfterItsConfiguration()
        {
            var folder = Directory.CreateTempSubdirectory("p083-").FullName;
            File.WriteAllText(Path.Combine(folder, "0000BEEF.cfg"), """{ "Rows": [ { "PgvId": 26, "RowId": 1, "Parameters": [ "vCar", "gLat" ] } ] }""");
            File.WriteAllText(Path.Combine(folder, "001A.pgv"), """
                { "Parameters": [
                  { "Identifier": "vCar", "Name": "vCar", "DataType": "UINT16", "Conversion": { "$type": "rational", "Name": "kph", "C2": 0.1 } },
                  { "Identifier": "gLat", "Name": "gLat", "DataType": "INT16", "Conversion": { "$type": "rational", "Name": "g", "C3": -100, "C6": 50 } } ] }
                """);
            var row = new byte[12];
            BinaryPrimitives.WriteUInt16LittleEndian(row, 26);
            BinaryPrimitives.WriteUInt16LittleEndian(row.AsSpan(2), 1);
            BinaryPrimitives.WriteUInt32LittleEndian(row.AsSpan(4), 1500);
            BinaryPrimitives.WriteUInt16LittleEndian(row.AsSpan(8), 1234);
            BinaryPrimitives.WriteInt16LittleEndian(row.AsSpan(10), -50);
            var file = Path.Combine(folder, "run1.bin");
            File.WriteAllBytes(file, [0, 1, 0, 0, 0, 2, .. Quad(1, [0xEF, 0xBE, 0, 0]), .. Quad(2, row)]);

            var (service, reader) = Build(folder, new TestLogger());
            var handler = new CollectingHandler();
            service.SessionStateChangeNotifier.SessionStarted += (_, e) => service.DataFeeder.Start(e.DataSource, e.SessionKey, handler);

            reader.ReadFile(CancellationToken.None, file);

            var containers = handler.WaitFor(3, 30000);
            var config = containers.OfType<IPacketContainer<ConfigurationData>>().Single().Packet;
            var rowData = containers.OfType<IPacketContainer<RowData>>().Single().Packet;
            Assert.Equal(["vCar", "gLat"], config.Parameters.Select(x => x.Identifier));
            Assert.Equal(["vCar", "gLat"], rowData.ParameterIdentifiers);
            Assert.Equal(123.4, rowData.SampleRows[0].DoubleSamples[0].Value, 9);
            Assert.Equal(-3.0, rowData.SampleRows[0].DoubleSamples[1].Value, 9);
            var midnight = new DateTimeOffset(DateTimeOffset.Now.Date, DateTimeOffset.Now.Offset);
            Assert.Equal((ulong)(midnight.ToUnixTimeMilliseconds() + 1500) * 1_000_000, rowData.Timestamps[0]);
            Assert.IsType<SessionEndMessage>(containers.Last());
        }

        /// <summary>
        /// A quad whose checksum is wrong is dropped by the validator, and a configuration with no
        /// CFG file is reported with its id.
        /// </summary>
        [Fact]
        public void CorruptQuadIsDroppedAndMissingConfigurationIsReported()
        {
            var folder = Directory.CreateTempSubdirectory("p083-").FullName;
            var corrupt = Quad(3, new byte[14]);
            corrupt[^1] ^= 1;
            var file = Path.Combine(folder, "run2.bin");
            File.WriteAllBytes(file, [0, 1, 0, 0, 0, 2, .. corrupt, .. Quad(1, [0xEF, 0xBE, 0, 0])]);
            var logger = new TestLogger();
            var (service, reader) = Build(folder, logger);
            var failed = new TaskCompletionSource<SessionCfgProcessingFailedEventArgs>();
            service.ConfigPacketProcessor.ConfigProcessingFailed += (_, e) => failed.TrySetResult(e);

            reader.ReadFile(CancellationToken.None, file);

            Assert.True(failed.Task.Wait(30000));
            Assert.Equal(0xBEEFu, failed.Task.Result.ConfigId);
            Assert.Contains(logger.Lines, x => x.StartsWith("WARN") && x.Contains("checksum"));
        }

        /// <summary>
        /// A batch that holds a session's last data and its end, as the decoder hands on when it
        /// gathers blocks, reaches the conversion worker with the data ahead of the end.
        /// </summary>
        [Fact]
        public void DataBatchedWithTheSessionEndIsConvertedBeforeTheEnd()
        {
            var converted = new ConcurrentQueue<IPacketDto>();
            var handler = new ProcessingConcurrentValidatedMessageBlockInfoHandler(new TestLogger(), null, new Converted(converted), null);

            handler.Handle([new ValidatedStartOfSessionInfo("usb", "A"),
                new ValidatedMessageBlockInfo("usb", "A", DateTimeOffset.Now, MessageBlockType.Lap, new byte[6]), new ValidatedEndOfSessionInfo("usb", "A")]);

            Assert.True(SpinWait.SpinUntil(() => converted.Count == 3, 30000));
            Assert.Equal([typeof(SessionStartDto), typeof(LapPacketDto), typeof(SessionEndDto)], converted.Select(x => x.GetType()));
        }

        private static (ProcessingService, IUsbLogFileReader) Build(string folder, TestLogger logger) =>
            new ProcessingServiceBuilder().Build("p083", logger,
                new ProcessingConfig(1, 4, BatchDecodingLevel.Internal), new RdaConfig(), new EssentialsConfig([folder], [folder]),
                new UsbLoggerReaderConfig(dataSource: "usb"), new WritingConfig(sessionIdentifierText: "Run"), new Folder(folder),
                new TimestampUtilities(), new ConfigUtilities(new RegistryUtilities()), null, null, null, null, null).Value;

        /// <summary>
        /// A quad as the logger writes it: type, payload length, payload, and the 16-bit sum of the
        /// words before it, each word big-endian.
        /// </summary>
        private static byte[] Quad(ushort type, byte[] payload)
        {
            var quad = new byte[142];
            BinaryPrimitives.WriteUInt16LittleEndian(quad, type);
            BinaryPrimitives.WriteUInt16LittleEndian(quad.AsSpan(2), (ushort)payload.Length);
            payload.CopyTo(quad, 4);
            ushort sum = 0;
            for (var i = 0; i < 140; i += 2)
            {
                sum += BinaryPrimitives.ReadUInt16LittleEndian(quad.AsSpan(i));
            }

            BinaryPrimitives.WriteUInt16LittleEndian(quad.AsSpan(140), sum);
            for (var i = 0; i < quad.Length; i += 2)
            {
                (quad[i], quad[i + 1]) = (quad[i + 1], quad[i]);
            }

            return quad;
        }

        private sealed class Folder(string path) : ILoggingDirectoryProvider
        {
            public string Provide() => path;
        }

        private sealed class Converted(ConcurrentQueue<IPacketDto> converted) : IHandler<IReadOnlyList<IPacketDto>>
        {
            public void Handle(IReadOnlyList<IPacketDto> packets)
            {
                foreach (var packet in packets)
                {
                    converted.Enqueue(packet);
                }
            }
        }
    }
}
