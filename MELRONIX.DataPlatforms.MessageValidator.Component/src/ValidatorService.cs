using System;
using System.Collections.Generic;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.Contracts.Base;
using MELRONIX.DataPlatforms.Contracts.MessageValidator;
using MELRONIX.DataPlatforms.Contracts.MessageValidator.Entities;
using MELRONIX.DataPlatforms.Contracts.QuadDecoder.Entities;
using MELRONIX.DataPlatforms.MessageValidator.Component.Abstraction;

namespace MELRONIX.DataPlatforms.MessageValidator.Component
{
    /// <summary>
    /// Passes on a quad only when its type is known, its payload length fits and its checksum (the
    /// 16-bit sum of the words before it) is right; failed quads are logged and counted. Session
    /// starts and ends pass as they are, in order with the data.
    /// </summary>
    public class ValidatorService : IValidatorService
    {
        private readonly ILogger logger;
        private readonly IValidatedMessageBlockInfoHandler validatedMessageBlockInfoHandler;
        private readonly IMessageValidatorMetricUpdater metricUpdater;

        /// <summary>
        /// When metricUpdater is null, nothing is counted.
        /// </summary>
        public ValidatorService(ILogger logger, IValidatedMessageBlockInfoHandler validatedMessageBlockInfoHandler,
            IMessageValidatorMetricUpdater metricUpdater = null)
        {
            this.logger = logger;
            this.validatedMessageBlockInfoHandler = validatedMessageBlockInfoHandler;
            this.metricUpdater = metricUpdater;
        }

        public void Validate(IReadOnlyList<IMessageBlockInfo> messageBlockInfos)
        {
            // The capacity is an upper bound, because invalid blocks are left out.
            var validated = new List<IValidatedMessageBlockInfo>(messageBlockInfos.Count);
            foreach (var messageBlockInfo in messageBlockInfos)
            {
                switch (messageBlockInfo)
                {
                    // Session markers keep their place among the data blocks, so a start still
                    // comes before its data and an end after it.
                    case StartOfSessionInfo start:
                        validated.Add(new ValidatedStartOfSessionInfo(start.DataSource, start.SessionKey));
                        break;

                    case EndOfSessionInfo end:
                        validated.Add(new ValidatedEndOfSessionInfo(end.DataSource, end.SessionKey));
                        break;

                    case MessageBlockInfo block:
                        var error = FindError(block);
                        if (error != null)
                        {
                            logger.Warning($"Message block of packet {block.PackageId} of session {block.SessionKey} is invalid: {error}.");
                            metricUpdater?.IncrementInvalidMessages(block.DataSource, block.SessionKey, 1);
                            // Only this block is dropped, and the rest of the batch still passes.
                            break;
                        }

                        // Only the payload goes on: PayloadLength bytes after the header.
                        validated.Add(new ValidatedMessageBlockInfo(block.DataSource, block.SessionKey, block.TimestampEpoch,
                            block.Type, block.Quad.AsSpan(MessageBlockInfo.HeaderLength, block.PayloadLength).ToArray()));
                        metricUpdater?.IncrementValidMessages(block.DataSource, block.SessionKey, 1);
                        break;

                    default:
                        // Throws before Handle, so none of the batch is handed on.
                        throw new ArgumentException($"Message block {messageBlockInfo.GetType().Name} is not known to the validator.");
                }
            }

            // A batch with nothing valid in it is not handed on.
            if (validated.Count > 0)
            {
                validatedMessageBlockInfoHandler.Handle(validated);
            }
        }

        private static string FindError(MessageBlockInfo block)
        {
            // Empty is a defined value but is still refused.
            if (!Enum.IsDefined(block.Type) || block.Type == MessageBlockType.Empty)
            {
                return $"type {(ushort)block.Type} is unknown";
            }

            if (block.PayloadLength > MessageBlockInfo.MaxPayloadLength)
            {
                return $"payload length {block.PayloadLength} is over {MessageBlockInfo.MaxPayloadLength}";
            }

            // Sums every 16-bit word except the last two bytes of the quad. ushort addition wraps,
            // e.g. 0xFFFF + 0x0002 gives 0x0001. BitConverter reads in machine byte order.
            ushort sum = 0;
            for (var offset = 0; offset < MessageBlockInfo.QuadLength - sizeof(ushort); offset += sizeof(ushort))
            {
                sum += BitConverter.ToUInt16(block.Quad, offset);
            }

            return sum == block.Checksum ? null : $"checksum {block.Checksum:X4} does not match {sum:X4}";
        }
    }
}
