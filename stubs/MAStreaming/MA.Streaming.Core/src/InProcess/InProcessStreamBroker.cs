// Stand-in for the stream broker itself (MA.Streaming.Core): an in-process broker that keeps sessions, data formats and the packets of each session, so that readers run without a broker server.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using MA.Streaming.OpenData;

namespace MA.Streaming.Core.InProcess
{
    /// <summary>
    /// One broker a broker address. Publishers start sessions, publish packets to named streams and
    /// end sessions; readers take each session's packets from the start, then live.
    /// </summary>
    public class InProcessStreamBroker
    {
        private static readonly ConcurrentDictionary<string, InProcessStreamBroker> Brokers = new();

        private readonly object brokerLock = new();
        private readonly List<BrokerSession> sessions = new();
        private readonly Dictionary<(string dataSource, string sessionKey), List<BrokerPacket>> packets = new();
        private readonly Dictionary<(string dataSource, string sessionKey), List<Action<BrokerPacket>>> packetSubscribers = new();
        private readonly Dictionary<(string dataSource, ulong id), IReadOnlyList<string>> parameterFormats = new();
        private ulong nextPacketId = 1;

        public event EventHandler<BrokerSession> SessionStarted;
        public event EventHandler<BrokerSession> SessionEnded;

        public static InProcessStreamBroker For(string brokerUrl)
        {
            return Brokers.GetOrAdd(brokerUrl ?? string.Empty, _ => new InProcessStreamBroker());
        }

        public BrokerSession StartSession(string dataSource, string sessionKey, string identifier, string type,
            uint version = 1, Dictionary<string, string> details = null)
        {
            var session = new BrokerSession(dataSource, sessionKey, identifier, type, version,
                details ?? new Dictionary<string, string>(), TimeSpan.Zero, Array.Empty<string>());
            lock (brokerLock)
            {
                sessions.Add(session);
                packets[(dataSource, sessionKey)] = new List<BrokerPacket>();
            }

            SessionStarted?.Invoke(this, session);
            return session;
        }

        public void EndSession(string dataSource, string sessionKey)
        {
            var session = GetSession(dataSource, sessionKey)
                          ?? throw new InvalidOperationException($"Session {sessionKey} of {dataSource} is not known.");
            session.Historical = true;
            SessionEnded?.Invoke(this, session);
        }

        /// <summary>
        /// Stores the packet in the session's log, giving it the next message id, and hands it to
        /// every reader of the session.
        /// </summary>
        public void Publish(string dataSource, string sessionKey, string stream, Packet packet)
        {
            BrokerPacket brokerPacket;
            Action<BrokerPacket>[] subscribers;
            lock (brokerLock)
            {
                if (!packets.TryGetValue((dataSource, sessionKey), out var log))
                {
                    throw new InvalidOperationException($"Session {sessionKey} of {dataSource} is not started.");
                }

                packet.Id = nextPacketId++;
                packet.SessionKey = sessionKey;
                brokerPacket = new BrokerPacket(dataSource, sessionKey, stream, packet, DateTime.UtcNow);
                log.Add(brokerPacket);
                subscribers = packetSubscribers.TryGetValue((dataSource, sessionKey), out var list)
                    ? list.ToArray()
                    : Array.Empty<Action<BrokerPacket>>();
            }

            foreach (var subscriber in subscribers)
            {
                subscriber(brokerPacket);
            }
        }

        /// <summary>
        /// Registers a reader and returns, in the same step, the packets the session holds so far,
        /// so that no packet is missed or seen twice.
        /// </summary>
        public IReadOnlyList<BrokerPacket> Subscribe(string dataSource, string sessionKey, Action<BrokerPacket> subscriber)
        {
            lock (brokerLock)
            {
                if (!packetSubscribers.TryGetValue((dataSource, sessionKey), out var list))
                {
                    list = new List<Action<BrokerPacket>>();
                    packetSubscribers[(dataSource, sessionKey)] = list;
                }

                list.Add(subscriber);
                return packets.TryGetValue((dataSource, sessionKey), out var log)
                    ? log.ToList()
                    : Array.Empty<BrokerPacket>();
            }
        }

        public void Unsubscribe(string dataSource, string sessionKey, Action<BrokerPacket> subscriber)
        {
            lock (brokerLock)
            {
                if (packetSubscribers.TryGetValue((dataSource, sessionKey), out var list))
                {
                    list.Remove(subscriber);
                }
            }
        }

        public IReadOnlyList<BrokerSession> GetSessions()
        {
            lock (brokerLock)
            {
                return sessions.ToList();
            }
        }

        public BrokerSession GetSession(string dataSource, string sessionKey)
        {
            lock (brokerLock)
            {
                return sessions.LastOrDefault(x => x.DataSource == dataSource && x.SessionKey == sessionKey);
            }
        }

        public void RegisterParameterFormat(string dataSource, ulong dataFormatId, IReadOnlyList<string> parameterIdentifiers)
        {
            lock (brokerLock)
            {
                parameterFormats[(dataSource, dataFormatId)] = parameterIdentifiers;
            }
        }

        public IReadOnlyList<string> GetParameterFormat(string dataSource, ulong dataFormatId)
        {
            lock (brokerLock)
            {
                return parameterFormats.TryGetValue((dataSource, dataFormatId), out var list) ? list : null;
            }
        }
    }
}
