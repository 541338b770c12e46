using System;
using System.Collections.Generic;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.Contracts.Base;
using MELRONIX.DataPlatforms.Contracts.Base.EngineeringConversion;
using MELRONIX.DataPlatforms.Contracts.EngineeringConversion.Enumerations;
using MELRONIX.DataPlatforms.Contracts.QuadDecoder.Entities;
using MELRONIX.DataPlatforms.QuadDecoder.Core.Abstractions.Utility;
using MELRONIX.DataPlatforms.QuadDecoder.Core.Configs;

namespace MELRONIX.DataPlatforms.QuadDecoder.Core
{
    /// <summary>
    /// Cuts the packets of logged data into quads and hands each non-empty quad on as a message
    /// block, framed by a start block before the first data of a session and an end block at its
    /// stop marker; the listener hears of both. Takes one batch of buffers at a time.
    /// </summary>
    public class QuadBlockDecoder : IDataBufferHandler
    {
        private readonly ILogger logger;
        private readonly IMessageBlockInfoHandler messageBlockInfoHandler;
        private readonly ISessionStateListener sessionStateListener;
        private readonly int batchSize;
        private readonly IQuadDecoderMetricsUpdater metricsUpdater;
        /// <summary>
        /// Sessions that have had their start block and no end block yet.
        /// </summary>
        private readonly HashSet<string> activeSessions = new();
        /// <summary>
        /// Replaced rather than cleared in Flush, because the handed-on list goes to the handler.
        /// </summary>
        private List<IMessageBlockInfo> pending = new();

        public QuadBlockDecoder(ILogger logger, IMessageBlockInfoHandler messageBlockInfoHandler,
            ISessionStateListener sessionStateListener, BatchDecodingLevel batchingLevel,
            IQuadDecoderMetricsUpdater metricsUpdater = null)
        {
            this.logger = logger;
            this.messageBlockInfoHandler = messageBlockInfoHandler;
            this.sessionStateListener = sessionStateListener;
            // The enum value is the batch threshold. At zero or below, every Handle call flushes.
            batchSize = (int)batchingLevel;
            this.metricsUpdater = metricsUpdater;
        }

        public void Handle(IReadOnlyList<DataBuffer> dataBuffers)
        {
            foreach (var dataBuffer in dataBuffers)
            {
                switch (dataBuffer.RecordDataType)
                {
                    case RecordDataType.METADATA_ONLY:
                        StartSession(dataBuffer);
                        break;

                    case RecordDataType.PACKET:
                        StartSession(dataBuffer);
                        DecodeQuads(dataBuffer);
                        break;

                    case RecordDataType.STOP_RECORDING_SESSION:
                        // A session stopped before any of its data came still gets its start, so
                        // every end follows a start.
                        StartSession(dataBuffer);
                        // Removed so that later data with this key opens a new session with a
                        // fresh start block.
                        activeSessions.Remove(dataBuffer.SessionKey);
                        pending.Add(new EndOfSessionInfo(dataBuffer.DataSource, dataBuffer.SessionKey, dataBuffer.TimestampEpoch));
                        // The end is handed on before OnStop, so the handler already has every
                        // block of the session when the listener hears of the stop.
                        Flush();
                        sessionStateListener.OnStop(dataBuffer.DataSource, dataBuffer.SessionKey);
                        break;

                    default:
                        logger.Warning($"Data buffer of type {dataBuffer.RecordDataType} is not made of quads and is skipped.");
                        break;
                }
            }

            // Checked only at the end of a call. A larger batch still goes as one list, and a
            // smaller one waits for a later call, a start or a stop.
            if (pending.Count >= batchSize)
            {
                Flush();
            }
        }

        private void StartSession(DataBuffer dataBuffer)
        {
            if (!activeSessions.Add(dataBuffer.SessionKey))
            {
                return;
            }

            // The earlier blocks go out first, so a new start always heads a batch. OnStart runs
            // before that start block is handed on.
            Flush();
            pending.Add(new StartOfSessionInfo(dataBuffer.DataSource, dataBuffer.SessionKey, dataBuffer.TimestampEpoch));
            sessionStateListener.OnStart(dataBuffer.DataSource, dataBuffer.SessionKey);
        }

        private void DecodeQuads(DataBuffer dataBuffer)
        {
            // A null buffer counts as empty, giving no quads and zero counts.
            var buffer = dataBuffer.Buffer ?? Array.Empty<byte>();
            // Trailing bytes are dropped. With quad length L, a buffer of 2L + 3 bytes gives 2
            // quads, and 3 bytes are skipped.
            var quadCount = buffer.Length / MessageBlockInfo.QuadLength;
            var empty = 0;
            if (buffer.Length % MessageBlockInfo.QuadLength != 0)
            {
                logger.Warning($"Packet {dataBuffer.PackageId} of session {dataBuffer.SessionKey} ends in a part quad of {buffer.Length % MessageBlockInfo.QuadLength} bytes, which is skipped.");
            }

            for (var i = 0; i < quadCount; i++)
            {
                // Copied so that each block owns its bytes rather than sharing the packet buffer.
                var quad = buffer.AsSpan(i * MessageBlockInfo.QuadLength, MessageBlockInfo.QuadLength).ToArray();
                var block = new MessageBlockInfo(dataBuffer.DataSource, dataBuffer.SessionKey, dataBuffer.TimestampEpoch, dataBuffer.PackageId, quad);
                if (block.Type == MessageBlockType.Empty)
                {
                    empty++;
                    continue;
                }

                pending.Add(block);
            }

            // The decoded and empty counts sum to quadCount.
            metricsUpdater?.IncrementDecodedQuads(dataBuffer.DataSource, dataBuffer.SessionKey, quadCount - empty);
            metricsUpdater?.IncrementEmptyQuads(dataBuffer.DataSource, dataBuffer.SessionKey, empty);
        }

        private void Flush()
        {
            if (pending.Count == 0)
            {
                return;
            }

            var blocks = pending;
            pending = new List<IMessageBlockInfo>();
            messageBlockInfoHandler.Handle(blocks);
        }
    }
}
