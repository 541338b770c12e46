using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Linq;
using MELRONIX.DataPlatforms.Contracts.EngineeringConversion;
using MELRONIX.DataPlatforms.Contracts.EngineeringConversion.Enumerations;
using MELRONIX.DataPlatforms.Contracts.MessageValidator;
using MELRONIX.DataPlatforms.Contracts.MessageValidator.Entities;
using MELRONIX.DataPlatforms.Contracts.QuadDecoder.Entities;
using MELRONIX.DataPlatforms.Contracts.Specification.Entities;
using MELRONIX.DataPlatforms.EngineeringConversion.Core.Factories;

namespace MELRONIX.DataPlatforms.EngineeringConversion.Core
{
    /// <summary>
    /// Converts a batch of validated blocks into packets and hands them on together. Payloads are
    /// little-endian; logged times are milliseconds from midnight of the block's epoch. A config
    /// block (u32 config id) loads the session's configuration; a row block (u16 PGV id, u16 row
    /// id, u32 time, then each parameter's raw value as its data type stores it) becomes one row
    /// of engineering values; an event block (u32 event id, u32 time, three u16 words) an event;
    /// a lap block (u32 time, u16 lap number) a lap. A block that cannot be converted is logged,
    /// counted and dropped.
    /// </summary>
    internal class BatchValidatedMessageBlockInfoHandler : IValidatedMessageBlockInfoHandler
    {
        private const ulong NanosecondsPerMillisecond = 1_000_000;
        private readonly BatchValidatedMessageBlockInfoHandlerFactoryOption option;

        public BatchValidatedMessageBlockInfoHandler(BatchValidatedMessageBlockInfoHandlerFactoryOption option)
        {
            this.option = option;
        }

        public void Handle(IReadOnlyList<IValidatedMessageBlockInfo> validatedMessageBlockInfos)
        {
            // At most one packet per block, and a config block adds none.
            var packets = new List<IPacketDto>(validatedMessageBlockInfos.Count);
            foreach (var block in validatedMessageBlockInfos)
            {
                try
                {
                    // Only argument and invalid-operation failures drop just this block. Other
                    // exceptions leave the whole batch, packets already built included.
                    Convert(block, packets);
                }
                catch (Exception exception) when (exception is ArgumentException or InvalidOperationException)
                {
                    option.Logger.Warning($"Message of session {block.SessionKey} is dropped: {exception.Message}");
                    option.EngineeringConversionMetricUpdater?.IncrementDroppedMessages(block.DataSource, block.SessionKey, 1);
                }
            }

            // A batch that is all dropped or all config sends nothing downstream.
            if (packets.Count > 0)
            {
                // Packets go on in block order, in a single call.
                option.PacketDtoHandler.Handle(packets);
            }
        }

        private void Convert(IValidatedMessageBlockInfo block, List<IPacketDto> packets)
        {
            switch (block)
            {
                case ValidatedStartOfSessionInfo:
                    packets.Add(new SessionStartDto(block.DataSource, block.SessionKey));
                    return;

                case ValidatedEndOfSessionInfo:
                    packets.Add(new SessionEndDto(block.DataSource, block.SessionKey));
                    return;

                case ValidatedMessageBlockInfo message:
                    ConvertMessage(message, packets);
                    return;

                default:
                    throw new ArgumentException($"{block.GetType().Name} is not a block that converts");
            }
        }

        private void ConvertMessage(ValidatedMessageBlockInfo message, List<IPacketDto> packets)
        {
            // Reading past the payload's end throws ArgumentOutOfRangeException, an
            // ArgumentException, so a short block is dropped rather than the batch.
            ReadOnlySpan<byte> payload = message.Payload;
            switch (message.Type)
            {
                case MessageBlockType.Config:
                    // A config block adds no packet; it only loads the session's configuration.
                    option.SessionBasedEssentialsService.ProcessConfig(message.DataSource, message.SessionKey,
                        BinaryPrimitives.ReadUInt32LittleEndian(payload));
                    return;

                case MessageBlockType.RowData:
                    packets.Add(ConvertRow(message, payload));
                    return;

                case MessageBlockType.Event:
                    var eventId = BinaryPrimitives.ReadUInt32LittleEndian(payload);
                    if (!option.SessionBasedEssentialsService.TryGetEventDescription(message.SessionKey, eventId, out var description))
                    {
                        throw new InvalidOperationException($"event {eventId} is not described by the session's configuration");
                    }

                    // The payload must hold 14 bytes: id, time, then three words at bytes 8, 10
                    // and 12. The id is checked before the rest is read.
                    packets.Add(new EventPacketDto(message.DataSource, message.SessionKey, description.Identifier.ToString(),
                        ToTime(message, BinaryPrimitives.ReadUInt32LittleEndian(payload[4..])),
                        BinaryPrimitives.ReadUInt16LittleEndian(payload[8..]),
                        BinaryPrimitives.ReadUInt16LittleEndian(payload[10..]),
                        BinaryPrimitives.ReadUInt16LittleEndian(payload[12..])));
                    return;

                case MessageBlockType.Lap:
                    // The payload must hold at least 6 bytes: time, then lap number.
                    packets.Add(new LapPacketDto(message.DataSource, message.SessionKey,
                        ToTime(message, BinaryPrimitives.ReadUInt32LittleEndian(payload)),
                        BinaryPrimitives.ReadUInt16LittleEndian(payload[4..]), "USBLogger"));
                    return;

                default:
                    throw new ArgumentException($"message type {message.Type} does not convert");
            }
        }

        private RowDataPacketDto ConvertRow(ValidatedMessageBlockInfo message, ReadOnlySpan<byte> payload)
        {
            // The PGV and row ids together choose the parameter list, and its order is the order
            // of the values in the payload.
            var pgvId = BinaryPrimitives.ReadUInt16LittleEndian(payload);
            var rowId = BinaryPrimitives.ReadUInt16LittleEndian(payload[2..]);
            if (!option.SessionBasedEssentialsService.TryGetRowParameters(message.SessionKey, pgvId, rowId, out var parameters))
            {
                throw new InvalidOperationException($"row {rowId} of PGV {pgvId:X4} is not in the session's configuration");
            }

            var time = ToTime(message, BinaryPrimitives.ReadUInt32LittleEndian(payload[4..]));
            // Values start after the 8-byte header of PGV id, row id and time.
            var offset = 8;
            var samples = new DoubleSample[parameters.Count];
            for (var i = 0; i < parameters.Count; i++)
            {
                // ReadRaw moves offset on by each value's size. For example, UINT16, FLOAT and
                // DOUBLE sit at 8, 10 and 14 and end at 22. Bytes after the last value are not
                // checked.
                var raw = ReadRaw(parameters[i].DataType, payload, ref offset);
                samples[i] = ToEngineering(raw, parameters[i].Conversion);
            }

            // The data format manager keeps one list a row, which every packet of the row shares.
            var identifiers = parameters.Select(x => x.Identifier).ToList();
            var shared = option.DataFormatManagerService.GetParametersList(message.DataSource,
                option.DataFormatManagerService.GetParameterDataFormatId(message.DataSource, identifiers));
            // Counted per row: all parameter values, invalid ones included.
            option.EngineeringConversionMetricUpdater?.IncrementConvertedSamples(message.DataSource, message.SessionKey, samples.Length);
            return new RowDataPacketDto(message.DataSource, message.SessionKey, shared, time, new SampleRowDto(samples));
        }

        /// <summary>
        /// Midnight of the epoch's day, as TimestampUtilities gives it in Unix milliseconds, plus
        /// the logged milliseconds, all in nanoseconds. For example, midnight 1,000 ms and logged
        /// 500 ms give 1,500,000,000.
        /// </summary>
        private ulong ToTime(ValidatedMessageBlockInfo message, uint milliseconds) =>
            (ulong)option.TimestampUtilities.GetDateTimeOffsetAtMidnight(message.TimestampEpoch).ToUnixTimeMilliseconds()
            * NanosecondsPerMillisecond + milliseconds * NanosecondsPerMillisecond;

        private static double ReadRaw(DataType dataType, ReadOnlySpan<byte> payload, ref int offset)
        {
            // A short row is dropped with its offset named. Size runs first, so an unsized type
            // throws before any read.
            if (payload.Length < offset + Size(dataType))
            {
                throw new ArgumentException($"row ends before its {dataType} value at byte {offset}");
            }

            var value = payload[offset..];
            offset += Size(dataType);
            // CHAR is read as an unsigned 16-bit number. DATE_TIME falls to the default and is
            // read as a double.
            return dataType switch
            {
                DataType.UINT16 or DataType.CHAR => BinaryPrimitives.ReadUInt16LittleEndian(value),
                DataType.INT16 => BinaryPrimitives.ReadInt16LittleEndian(value),
                DataType.UINT32 => BinaryPrimitives.ReadUInt32LittleEndian(value),
                DataType.INT32 => BinaryPrimitives.ReadInt32LittleEndian(value),
                DataType.FLOAT => BinaryPrimitives.ReadSingleLittleEndian(value),
                _ => BinaryPrimitives.ReadDoubleLittleEndian(value)
            };
        }

        /// <summary>
        /// Must agree with ReadRaw on the bytes each type takes in a row.
        /// </summary>
        private static int Size(DataType dataType) => dataType switch
        {
            DataType.UINT16 or DataType.INT16 or DataType.CHAR => 2,
            DataType.UINT32 or DataType.INT32 or DataType.FLOAT => 4,
            DataType.DOUBLE or DataType.DATE_TIME => 8,
            _ => throw new ArgumentException($"{dataType} values are not logged in rows")
        };

        /// <summary>
        /// A text conversion keeps the raw value (the text is looked up when shown); a rational one
        /// whose denominator is zero gives an invalid sample.
        /// </summary>
        private static DoubleSample ToEngineering(double raw, IBaseConversionInfo conversion)
        {
            if (conversion is not RationalConversionInfo rational)
            {
                return new DoubleSample(raw, DataStatus.Ok);
            }

            // Gives (C1 r² + C2 r + C3) / (C4 r² + C5 r + C6). For example, C2 2, C3 1, C6 4,
            // others 0, raw 3 gives 7 / 4 = 1.75.
            var denominator = rational.C4 * raw * raw + rational.C5 * raw + rational.C6;
            // Only an exact zero denominator is marked invalid.
            return denominator == 0
                ? new DoubleSample(double.NaN, DataStatus.Invalid)
                : new DoubleSample((rational.C1 * raw * raw + rational.C2 * raw + rational.C3) / denominator, DataStatus.Ok);
        }
    }
}
