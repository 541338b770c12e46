// Stand-in for the stream broker support library (MELRONIX.DataPlatforms.Streaming.Support.Lib.Core), which no registry here serves: written from its callers.
using System;
using System.Collections.Generic;
using System.Linq;
using MA.Streaming.Core.InProcess;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.Essentials;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.SessionInfoModule;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.SessionInfoModule.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Shared.Abstractions;

namespace MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Services
{
    /// <summary>
    /// Reads one session of the in-process broker: on Start it hands over what the session holds
    /// so far, in order, and then each packet as it is published. The essentials reader takes only
    /// packets marked essential. When the session ends, each stream seen is reported completed and
    /// then the session.
    /// </summary>
    internal sealed class PacketReaderService : IPacketReaderService, IEssentialsService
    {
        private readonly InProcessStreamBroker broker;
        private readonly string dataSource;
        private readonly string sessionKey;
        private readonly IReadOnlyList<string> streams;
        private readonly bool essentialsOnly;
        private readonly ILogger logger;
        private readonly List<IHandler<IReceivedPacketDto>> handlers = new();
        private readonly HashSet<string> knownStreams = new();
        private readonly object deliverLock = new();
        private bool initialised;
        private bool started;
        private bool completed;

        public PacketReaderService(InProcessStreamBroker broker, string dataSource, string sessionKey,
            IReadOnlyList<string> streams, bool essentialsOnly, ILogger logger)
        {
            this.broker = broker;
            this.dataSource = dataSource;
            this.sessionKey = sessionKey;
            // "*" stands for every stream.
            this.streams = streams?.Where(x => x != "*").ToList() ?? new List<string>();
            this.essentialsOnly = essentialsOnly;
            this.logger = logger;
        }

        public event EventHandler<IStreamInfo> StreamReadingStarted;
        public event EventHandler<IStreamInfo> StreamReadingCompleted;
        public event EventHandler<ICoverageCursorInfo> CoverageCursorReceived;
        public event EventHandler<ISessionInfo> SessionReadingCompleted;

        public void AddHandler(IHandler<IReceivedPacketDto> handler)
        {
            lock (handlers)
            {
                handlers.Add(handler);
            }
        }

        public void RemoveHandler(IHandler<IReceivedPacketDto> handler)
        {
            lock (handlers)
            {
                handlers.Remove(handler);
            }
        }

        public void Initialise()
        {
            initialised = true;
        }

        public void Start()
        {
            if (!initialised)
            {
                throw new InvalidOperationException("Packet reader service is not initialised.");
            }

            lock (deliverLock)
            {
                if (started)
                {
                    return;
                }

                started = true;
                broker.SessionEnded += Broker_SessionEnded;
                // Live packets wait on the lock until the backlog has been handed over.
                foreach (var packet in broker.Subscribe(dataSource, sessionKey, Deliver))
                {
                    DeliverLocked(packet);
                }

                var session = broker.GetSession(dataSource, sessionKey);
                if (session is { Historical: true })
                {
                    CompleteLocked(session);
                }
            }

            logger?.Debug($"Reading of session {sessionKey} of {dataSource} started.");
        }

        public void Stop()
        {
            lock (deliverLock)
            {
                if (!started)
                {
                    return;
                }

                broker.SessionEnded -= Broker_SessionEnded;
                broker.Unsubscribe(dataSource, sessionKey, Deliver);
                started = false;
            }
        }

        public void Dispose()
        {
            Stop();
            lock (handlers)
            {
                handlers.Clear();
            }
        }

        private void Deliver(BrokerPacket packet)
        {
            lock (deliverLock)
            {
                if (started)
                {
                    DeliverLocked(packet);
                }
            }
        }

        private void DeliverLocked(BrokerPacket packet)
        {
            if (essentialsOnly && !packet.Packet.IsEssential)
            {
                return;
            }

            if (streams.Count > 0 && !streams.Contains(packet.Stream))
            {
                return;
            }

            if (!essentialsOnly && knownStreams.Add(packet.Stream))
            {
                StreamReadingStarted?.Invoke(this, new StreamInfo(dataSource, sessionKey, packet.Stream));
            }

            var dto = new ReceivedPacketDto(packet.DataSource, packet.SessionKey, packet.Packet, packet.SubmitTime, packet.Stream);
            IHandler<IReceivedPacketDto>[] current;
            lock (handlers)
            {
                current = handlers.ToArray();
            }

            foreach (var handler in current)
            {
                handler.Handle(dto);
            }
        }

        private void Broker_SessionEnded(object sender, BrokerSession session)
        {
            if (session.DataSource != dataSource || session.SessionKey != sessionKey)
            {
                return;
            }

            lock (deliverLock)
            {
                if (started)
                {
                    CompleteLocked(session);
                }
            }
        }

        private void CompleteLocked(BrokerSession session)
        {
            if (essentialsOnly || completed)
            {
                return;
            }

            completed = true;
            foreach (var stream in knownStreams)
            {
                StreamReadingCompleted?.Invoke(this, new StreamInfo(dataSource, sessionKey, stream));
            }

            SessionReadingCompleted?.Invoke(this, new SessionInfo(session));
        }
    }
}
