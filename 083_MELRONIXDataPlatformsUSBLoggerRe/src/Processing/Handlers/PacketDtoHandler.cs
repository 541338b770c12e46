/*
 * Routes batches of packet DTOs from several processing units into a fixed set of auto-starting
 * buffers, one per writer unit, all under one lock. Ordinary packets in a batch go round-robin to
 * a single buffer. Start and end packets are counted per session key, and a session counts as
 * started or stopped only when its count reaches the number of processing units. A stopped
 * session's end packet is cached when config has not been reported for its source and session, and
 * is replayed once the configuration processor reports it. When an end packet is released, it is
 * written to every buffer and announced through AllProcessingUnitOfSessionStopped.
 */
using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.Contracts.EngineeringConversion;
using MELRONIX.DataPlatforms.Core;
using MELRONIX.DataPlatforms.Core.PrometheusMetrics;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Configuration.Abstraction;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Abstraction;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Handlers
{
    internal class PacketDtoHandler : IHandler<IReadOnlyList<IPacketDto>>
    {
        /// <summary>
        /// Fixed at construction and must be at least one, because PickAndWriteDataToBuffer takes
        /// counter modulo it.
        /// </summary>
        private readonly int numberOfBuffers;
        /// <summary>
        /// How many start or end packets a session key must collect before the session counts as
        /// fully started or stopped, one per processing unit.
        /// </summary>
        private readonly int numberOfProcessingBuffers;
        private readonly ILogger logger;

        private readonly List<AutoStartBuffer<IReadOnlyList<IPacketDto>>> buffers = [];
        /// <summary>
        /// Start packets seen per session key; an entry is dropped once it reaches
        /// numberOfProcessingBuffers.
        /// </summary>
        private readonly ConcurrentDictionary<string, int> sessionStartCounter = new();
        private readonly ConcurrentDictionary<string, int> sessionEndCounter = new();

        /// <summary>
        /// Per source and session: whether the config has been reported, plus an end packet cached
        /// while waiting for it; removed once that end packet is broadcast.
        /// </summary>
        private readonly ConcurrentDictionary<(string DataSource, string SessionKey), (bool IsReaderSent, SessionEndDto? SessionEndDto)> configPacketSent = new();
        /// <summary>
        /// Per source and session: true once any data packet has been seen, which makes a stopping
        /// session wait for its config.
        /// </summary>
        private readonly ConcurrentDictionary<(string DataSource, string SessionKey), bool> waitForConfig = new();

        /// <summary>
        /// Round-robin index into buffers, kept between 0 and numberOfBuffers - 1.
        /// </summary>
        private int counter;

        /// <summary>
        /// Serializes Handle with the config event so counters, caches and the round-robin index
        /// change together.
        /// </summary>
        private readonly object writeLock = new();

        public PacketDtoHandler(ILogger logger, int numberOfWriterUnit, IPacketDtoConsumerFactory packetDtoConsumerFactory, int numberOfProcessingBuffers,
            IConfigurationProcessor configurationProcessor)
        {
            // Each writer unit gets its own buffer and its own consumer from the factory, and the
            // index in the name keeps their metrics apart.
            for (var i = 0; i < numberOfWriterUnit; i++)
            {
                var buffer = new AutoStartBuffer<IReadOnlyList<IPacketDto>>(logger, $"processing_dto_handler_buffer_{i}", new BufferMetricUpdater($"processing_dto_handler_buffer_{i}"), packetDtoConsumerFactory.Create());
                this.buffers.Add(buffer);
            }

            this.logger = logger;
            this.numberOfBuffers = this.buffers.Count;
            this.numberOfProcessingBuffers = numberOfProcessingBuffers;

            // Config notifications can release an end packet cached in configPacketSent.
            configurationProcessor.ConfigProcessed += ConfigurationProcessor_ConfigProcessed;
        }

        /// <summary>
        /// Raised inside the write lock, after the session's end packet has been written to every
        /// buffer.
        /// </summary>
        public event EventHandler<(string DataSource, string SessionKey)>? AllProcessingUnitOfSessionStopped;

        /// <summary>
        /// Every start and end packet in the batch is counted, but only the last of each is passed
        /// on: the start is handled first, then the rest is routed, then the end.
        /// </summary>
        public void Handle(IReadOnlyList<IPacketDto> obj)
        {
            var packetsToCache = new List<IPacketDto>();
            SessionStartDto? sessionStartDto = null;
            SessionEndDto? sessionEndDto = null;
            lock (this.writeLock)
            {
                foreach (var packetDto in obj)
                {
                    switch (packetDto)
                    {
                        case SessionEndDto endDto:
                            // TryAdd seeds a zero so the increment has an entry to update; the
                            // read-modify-write is guarded by writeLock rather than by the
                            // dictionary.
                            this.sessionEndCounter.TryAdd(endDto.SessionKey, 0);
                            sessionEndDto = endDto;
                            this.sessionEndCounter[endDto.SessionKey]++;
                            break;

                        case SessionStartDto startDto:
                            this.sessionStartCounter.TryAdd(startDto.SessionKey, 0);
                            sessionStartDto = startDto;
                            this.sessionStartCounter[startDto.SessionKey]++;
                            break;

                        // These packet types flag the session as having data; the default branch
                        // forwards other packets without setting that flag.
                        case PeriodicDataPacketDto or RowDataPacketDto or SynchroDataPacketDto or EventPacketDto or ErrorPacketDto:
                            HandleDataPacket(packetDto);
                            packetsToCache.Add(packetDto);
                            break;

                        default:
                            packetsToCache.Add(packetDto);
                            break;
                    }
                }

                if (sessionStartDto is not null)
                {
                    HandleSessionStartPacket(sessionStartDto);
                }

                // Everything except start and end packets goes to a single buffer, ahead of the end
                // packet; start and end packets are never forwarded from here.
                PickAndWriteDataToBuffer(packetsToCache);

                if (sessionEndDto is not null)
                {
                    // Handled after the data write, so any broadcast end packet follows this
                    // batch's data in the chosen buffer.
                    HandleSessionEndPacket(sessionEndDto);
                }
            }
        }

        /// <summary>
        /// Uses the same lock as Handle, and C# locks are reentrant, so a cached end packet
        /// replayed through Handle on this thread does not block.
        /// </summary>
        private void ConfigurationProcessor_ConfigProcessed(object? sender, DataRecorder.Core.Abstractions.IPacketContainer e)
        {
            lock (this.writeLock)
            {
                HandleConfigPacket(e.SessionKey, e.DataSource);
            }
        }

        /// <summary>
        /// Whatever the prior state, the entry for the packet's source and session ends up true; it
        /// is only written when absent or false.
        /// </summary>
        private void HandleDataPacket(IPacketDto packet)
        {
            if (!this.waitForConfig.TryGetValue(new(packet.DataSource, packet.SessionKey), out var passedConfig))
            {
                this.waitForConfig[(packet.DataSource, packet.SessionKey)] = true;
                return;
            }

            if (passedConfig)
            {
                return;
            }

            this.waitForConfig[(packet.DataSource, packet.SessionKey)] = true;
        }

        /// <summary>
        /// A config for an entry not yet marked sent marks it sent and replays any cached end
        /// packet through Handle. That replay counts the end again, still meets the threshold,
        /// finds IsReaderSent true and is broadcast. With no entry, or one already sent, the pair
        /// is recorded as (true, null).
        /// </summary>
        private void HandleConfigPacket(string sessionKey, string dataSource)
        {
            if (this.configPacketSent.TryGetValue((dataSource, sessionKey), out var configPacketInfo) && !configPacketInfo.IsReaderSent)
            {
                configPacketInfo.IsReaderSent = true;
                // configPacketInfo is a value-tuple copy, so the change only takes effect once it
                // is stored back.
                this.configPacketSent[(dataSource, sessionKey)] = configPacketInfo;
                if (configPacketInfo.SessionEndDto is null)
                {
                    return;
                }

                this.logger.Info("Sending cached End Session Packet");
                Handle([configPacketInfo.SessionEndDto]);
                return;
            }

            this.configPacketSent[(dataSource, sessionKey)] = (true, null);
        }

        /// <summary>
        /// Acts only when this session key has at least numberOfProcessingBuffers end packets. With
        /// two units, the first end packet only counts; the second either caches or broadcasts.
        /// </summary>
        private void HandleSessionEndPacket(SessionEndDto sessionEndDto)
        {
            var processedSessions = new List<string>();
            var didAllSessionStopped = false;
            foreach (var endSessionCounter in this.sessionEndCounter)
            {
                if (endSessionCounter.Key == sessionEndDto.SessionKey && endSessionCounter.Value >= this.numberOfProcessingBuffers)
                {
                    if (!this.configPacketSent.TryGetValue((sessionEndDto.DataSource, sessionEndDto.SessionKey), out var configPacketInfo))
                    {
                        // No config state exists for the pair, so the end packet is cached as not
                        // sent and waits for HandleConfigPacket to replay it.
                        this.configPacketSent[(sessionEndDto.DataSource, sessionEndDto.SessionKey)] = (false, sessionEndDto);
                    }
                    else if (!configPacketInfo.IsReaderSent && this.waitForConfig[(sessionEndDto.DataSource, sessionEndDto.SessionKey)])
                    {
                        // Config has not been reported and data was seen, so the end packet is
                        // cached instead of being broadcast.
                        this.logger.Info($"Waiting for Config Packet. Caching End Session packet.");
                        configPacketInfo.SessionEndDto = sessionEndDto;
                        this.configPacketSent[(sessionEndDto.DataSource, sessionEndDto.SessionKey)] = configPacketInfo;
                    }
                    else
                    {
                        // Config was reported or no data was seen: unlike data packets, the end
                        // packet goes to every buffer.
                        this.logger.Info("All processing units of session " + endSessionCounter.Key + " has stopped.");
                        foreach (var buffer in this.buffers)
                        {
                            buffer.Write([sessionEndDto]);
                        }

                        processedSessions.Add(endSessionCounter.Key);
                        didAllSessionStopped = true;
                    }
                }
            }

            // Only broadcast sessions lose their end count; a cached end keeps its count, so the
            // later replay still meets the threshold.
            foreach (var sessionKey in processedSessions)
            {
                this.sessionEndCounter.Remove(sessionKey, out _);
            }

            if (!didAllSessionStopped)
            {
                return;
            }

            this.AllProcessingUnitOfSessionStopped?.Invoke(this, (sessionEndDto.DataSource, sessionEndDto.SessionKey));
            // Dropping the pair's config state lets a later start for the same pair seed it again
            // with TryAdd.
            this.configPacketSent.Remove((sessionEndDto.DataSource, sessionEndDto.SessionKey), out _);
        }

        /// <summary>
        /// A session key whose count is exactly numberOfProcessingBuffers is fully started and its
        /// counter is removed. With three units, the third start packet logs and seeds (false,
        /// null) and waitForConfig false.
        /// </summary>
        private void HandleSessionStartPacket(SessionStartDto sessionStartDto)
        {
            var startedSessions = new List<string>();
            foreach (var sessionKey in this.sessionStartCounter
                .Where(startSessionCounter => startSessionCounter.Value == this.numberOfProcessingBuffers)
                .Select(startSessionCounter => startSessionCounter.Key))
            {
                this.logger.Info("All processing units of session " + sessionKey + " has started.");
                startedSessions.Add(sessionKey);
                this.configPacketSent.TryAdd((sessionStartDto.DataSource, sessionStartDto.SessionKey), (false, null));
                // TryAdd keeps a true value already set by a data packet earlier in the same
                // batch, since data packets are flagged before this runs.
                this.waitForConfig.TryAdd((sessionStartDto.DataSource, sessionStartDto.SessionKey), false);
            }

            foreach (var sessionKey in startedSessions)
            {
                this.sessionStartCounter.Remove(sessionKey, out _);
            }
        }

        /// <summary>
        /// Writes to buffers[counter % numberOfBuffers] and then advances, so with three buffers
        /// successive batches go to 0, 1, 2, 0.
        /// </summary>
        private void PickAndWriteDataToBuffer(IReadOnlyList<IPacketDto> lstData)
        {
            this.buffers[counter % this.numberOfBuffers].Write(lstData);
            this.counter++;
            // Resetting at the buffer count keeps counter from growing without bound.
            if (this.counter == this.numberOfBuffers)
            {
                this.counter = 0;
            }
        }
    }
}
