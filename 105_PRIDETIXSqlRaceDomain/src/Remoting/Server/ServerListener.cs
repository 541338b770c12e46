using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging;
using PRIDETIX.SqlRace.Messaging.Interface;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Remoting.Server
{
    /// <summary>
    /// Serves this process's sessions to remote clients over a server channel on the port that
    /// Core.ConfigureServer names: the sessions of the databases the recorders write to are found,
    /// and a session of a named database is loaded and kept open for the client until it closes it;
    /// the client's parameter data and event requests are answered from that session.
    /// </summary>
    internal class ServerListener : IServerListener, IMessageProcessor
    {
        /// <summary>
        /// The buffer size given to the server channel: 1024 * 1024 = 1,048,576 bytes.
        /// </summary>
        private const int ClientMessageBufferSize = 1024 * 1024;

        /// <summary>
        /// These types are sent back to a client that asks which messages are supported. A type
        /// handled in ProcessMessage but missing from this list is not advertised.
        /// </summary>
        private static readonly MessageEntityType[] TwoWayMessages =
        {
            MessageEntityType.SupportedMessagesRequest, MessageEntityType.FindSessions, MessageEntityType.LoadSession, MessageEntityType.ClientSubscription,
            MessageEntityType.CloseSession, MessageEntityType.ChannelClosingMessage, MessageEntityType.PdaSampleRequestMessage, MessageEntityType.PdaRequestMessage,
            MessageEntityType.PdaTimerangeRequestMessage, MessageEntityType.PdaSamplesCountRequest, MessageEntityType.PdaStatisticsRequestMessage,
            MessageEntityType.PdaMinimumSampleIntervalRequest, MessageEntityType.PdaMaximumSampleIntervalRequest, MessageEntityType.PdaMinimumFrequencyRequest,
            MessageEntityType.PdaMaximumFrequencyRequest, MessageEntityType.MappedValuesRequestMessage, MessageEntityType.GetEventData
        };

        private readonly object locker = new object();
        private readonly IRemoteConnectionManager remoteConnectionManager;
        /// <summary>
        /// Each subscription is paired with a sender id. Guid.Empty marks those added without one,
        /// including the ones Load records.
        /// </summary>
        private readonly List<(ClientSubscription Subscription, Guid SenderId)> subscriptions = new List<(ClientSubscription, Guid)>();
        /// <summary>
        /// Keyed by sender id and session key, so one sender loads a session once while different
        /// senders each hold their own.
        /// </summary>
        private readonly Dictionary<(Guid, SessionKey), IClientSession> openSessions = new Dictionary<(Guid, SessionKey), IClientSession>();

        public ServerListener(IRemoteConnectionManager remoteConnectionManager)
        {
            this.remoteConnectionManager = remoteConnectionManager;
        }

        public bool IsRunning { get; private set; }

        public IPEndPoint ServerEndPoint { get; private set; }

        public List<ClientSubscription> GetAllSessionSubscriptions()
        {
            lock (locker)
            {
                return subscriptions.Select(x => x.Subscription).ToList();
            }
        }

        /// <summary>
        /// Lists only subscriptions with an empty sender id. These come from the three-argument
        /// SubscribeClient and from Load.
        /// </summary>
        public List<ClientSubscription> GetClientSessionSubscriptions()
        {
            lock (locker)
            {
                return subscriptions.Where(x => x.SenderId == Guid.Empty).Select(x => x.Subscription).ToList();
            }
        }

        /// <summary>
        /// Takes the end point that Core.ConfigureServer set; SQL Race must be initialised.
        /// </summary>
        public void Initialize()
        {
            Core.CheckInitialized();
            ServerEndPoint = Core.ServerEndPoint;
        }

        public bool IsRunningOn(ConnectionContextBase connectionContext)
        {
            return IsRunning && connectionContext.IsRemote && connectionContext.PortNumber == ServerEndPoint.Port
                   && IPAddress.TryParse(connectionContext.RemoteIpAddress, out var address)
                   && (address.Equals(ServerEndPoint.Address) || IPAddress.IsLoopback(address) && IPAddress.IsLoopback(ServerEndPoint.Address));
        }

        /// <summary>
        /// Any matching subscription is removed even when no session is open under this id and key.
        /// </summary>
        public void ProcessCloseSessionRequest(Guid clientSubscriptionId, SessionKey sessionKey, string connectionString)
        {
            IClientSession clientSession;
            lock (locker)
            {
                subscriptions.RemoveAll(x => x.Subscription.ClientSubscriptionId == clientSubscriptionId && x.Subscription.SessionKey == sessionKey);
                if (!openSessions.Remove((clientSubscriptionId, sessionKey), out clientSession))
                {
                    return;
                }
            }

            // The session is disposed after the lock is released, so disposal does not hold up
            // other callers.
            clientSession.Dispose();
        }

        /// <summary>
        /// Listens when Core.ConfigureServer asked for a server; a listener already running stays as it is.
        /// </summary>
        public void Start()
        {
            lock (locker)
            {
                // Does nothing when already running, when the server is not enabled, or before
                // Initialize has set the end point.
                if (IsRunning || !Core.ServerEnabled || ServerEndPoint == null)
                {
                    return;
                }

                remoteConnectionManager.GetServerChannel(ServerEndPoint.Port, this, ClientMessageBufferSize);
                // Set only after the channel is obtained. If GetServerChannel throws, the listener
                // stays stopped and Start can be called again.
                IsRunning = true;
            }

            Log.Info("SQL Race server listener started on {0}", ServerEndPoint);
        }

        /// <summary>
        /// Closes the server channel and the sessions opened for clients.
        /// </summary>
        public void Stop()
        {
            List<IClientSession> sessions;
            lock (locker)
            {
                if (!IsRunning)
                {
                    return;
                }

                remoteConnectionManager.CloseServerChannel(ServerEndPoint.Port);
                IsRunning = false;
                // The sessions are taken out under the lock and disposed after it, so disposal
                // runs without holding the lock.
                sessions = openSessions.Values.ToList();
                openSessions.Clear();
                subscriptions.Clear();
            }

            sessions.ForEach(x => x.Dispose());
        }

        public void SubscribeClient(Guid clientSubscriptionId, SessionKey sessionKey, string connectionString)
        {
            // Guid.Empty as the sender id puts these subscriptions in the list that
            // GetClientSessionSubscriptions returns.
            SubscribeClient(clientSubscriptionId, sessionKey, connectionString, Guid.Empty);
        }

        public void SubscribeClient(Guid clientSubscriptionId, SessionKey sessionKey, string connectionString, Guid senderId)
        {
            lock (locker)
            {
                subscriptions.Add((new ClientSubscription(clientSubscriptionId, sessionKey, connectionString), senderId));
            }
        }

        public MessageBase ProcessMessage(Guid clientId, MessageBase messageBase)
        {
            // Any exception is logged and returned to the client as an ErrorMessage instead of
            // propagating to the caller.
            try
            {
                switch (messageBase)
                {
                    case SupportedMessagesRequest request:
                        return new SupportedMessagesResponse(request.MessageKey).TwoWay(TwoWayMessages);
                    case FindSessionsMessage _:
                        return new FindSessionsMessageResponse(FindServedSessions());
                    case LoadSessionMessage load:
                        return Load(load);
                    case ClientSubscriptionMessage subscription:
                        // The connection string is stored in the form the parser returns, not as
                        // it was received.
                        SubscribeClient(clientId, subscription.SessionKey, ConnectionStringParser.GetConnectionInformation(subscription.ConnectionString).ConnectionString);
                        return new AcknowledgementMessage(string.Empty);
                    case CloseSessionMessage close:
                        // Two closes are needed: Load keys sessions by sender id, while a
                        // ClientSubscriptionMessage subscribes under the channel's client id.
                        ProcessCloseSessionRequest(clientId, (SessionKey)close.MessageKey, close.ConnectionString);
                        ProcessCloseSessionRequest(close.SenderId, (SessionKey)close.MessageKey, close.ConnectionString);
                        return new AcknowledgementMessage(string.Empty);
                    case ChannelClosingMessage _:
                        return new AcknowledgementMessage(string.Empty);
                    case PdaSampleRequestMessage request:
                        return Read(request.MessageKey, request.ParameterIdentifier, request.ChannelIds, pda => Samples(request, pda));
                    case PdaRequestMessage request:
                        return Read(request.MessageKey, request.ParameterIdentifier, request.ChannelIds, pda => Data(request, pda));
                    case PdaTimerangeRequestMessage request:
                        return Read(request.MessageKey, request.ParameterIdentifier, request.ChannelIds,
                            pda => new TimerangeRequestMessageResponse((SessionKey)request.MessageKey, pda.GetTimeRange() ?? default));
                    case PdaSamplesCountRequest request:
                        return Read(request.MessageKey, request.ParameterIdentifier, request.ChannelIds,
                            pda => new PdaSamplesCountResponse((SessionKey)request.MessageKey, pda.GetSamplesCount(request.StartTime, request.EndTime)));
                    case PdaStatisticsRequestMessage request:
                        return Read(request.MessageKey, request.ParameterIdentifier, request.ChannelIds, pda => Statistics(request, pda));
                    case PdaMinimumSampleIntervalRequest request:
                        return Read(request.MessageKey, request.ParameterIdentifier, request.ChannelIds,
                            pda => new PdaMinimumSampleIntervalResponse(request.MessageKey, pda.GetMinimumSampleInterval(request.SampleTime, request.UseSubSampledChannels)));
                    case PdaMaximumSampleIntervalRequest request:
                        return Read(request.MessageKey, request.ParameterIdentifier, request.ChannelIds,
                            pda => new PdaMaximumSampleIntervalResponse(request.MessageKey, pda.GetMaximumSampleInterval(request.SampleTime, request.UseSubSampledChannels)));
                    case PdaMinimumFrequencyRequest request:
                        return Read(request.MessageKey, request.ParameterIdentifier, request.ChannelIds, pda =>
                        {
                            // The flag is set on the access before the query, so the frequency
                            // covers sub-sampled channels only when the request asks for them.
                            pda.UseSubSampledChannels = request.UseSubSampledChannels;
                            return new PdaMinimumFrequencyResponse(request.MessageKey, pda.GetMinimumFrequency());
                        });
                    case PdaMaximumFrequencyRequest request:
                        return Read(request.MessageKey, request.ParameterIdentifier, request.ChannelIds, pda =>
                        {
                            pda.UseSubSampledChannels = request.UseSubSampledChannels;
                            return new PdaMaximumFrequencyResponse(request.MessageKey, pda.GetMaximumFrequency());
                        });
                    case MappedValuesRequestMessage request:
                        return MappedValues(request);
                    case GetEventDataMessage request:
                        return new GetEventDataMessageResponse((SessionKey)request.MessageKey, LoadedSession(request.MessageKey).Events.GetEventData(request.StartTime, request.EndTime).ToList());
                    default:
                        // An unhandled type returns MessageTypeNotSupported rather than throwing.
                        return new ErrorMessage($"Message {messageBase.MessageType} is not served", MessagingErrorType.MessageTypeNotSupported);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "SQL Race server listener: processing {0} failed", messageBase.MessageType);
                return new ErrorMessage(ex.Message, MessagingErrorType.MessageProcessingException);
            }
        }

        public void ProcessOneWayMessage(Guid clientId, MessageBase message)
        {
            // One-way messages are only logged; none is acted on.
            Log.Debug("SQL Race server listener: one-way message {0} from {1} is not served", message.MessageType, clientId);
        }

        public void ProcessOneWayMessages(Guid clientId, List<MessageBase> messages)
        {
            messages.ForEach(x => ProcessOneWayMessage(clientId, x));
        }

        /// <summary>
        /// The sessions of every database the recorders of this process write to, or that holds a
        /// session open here.
        /// </summary>
        private static IList<SessionSummary> FindServedSessions()
        {
            // The databases searched are the recorders' connection strings plus those of local,
            // persistent sessions open here. Distinct keeps one database from being searched
            // twice.
            var sessionManager = SessionManager.CreateSessionManager();
            var openDatabases = ServiceLocator.GetInstance<IActiveSessionManager>().GetAllSessions()
                .Where(x => x.SessionContext?.ConnectionContext is { IsRemote: false, DataPersistence: DataPersistence.Persistent })
                .Select(x => x.ConnectionString);
            return RecordersConfiguration.GetRecordersConfiguration().GetAllConfigs()
                .Select(x => x.ConnectionString)
                .Concat(openDatabases)
                .Distinct()
                .SelectMany(x => sessionManager.Find(x, null, null, null))
                .ToList();
        }

        /// <summary>
        /// Loads the session from the database the message names and keeps it open for the client
        /// process (its sender id) until that closes it.
        /// </summary>
        private MessageBase Load(LoadSessionMessage message)
        {
            // The load runs before the lock is taken, so a slow load does not block other clients.
            // If the same sender opened this session in the meantime, the new copy is disposed and
            // the open one is reused.
            var clientSession = SessionManager.CreateSessionManager().Load(message.SessionKey, message.ConnectionString);
            lock (locker)
            {
                if (openSessions.TryGetValue((message.SenderId, message.SessionKey), out var open))
                {
                    clientSession.Dispose();
                    clientSession = open;
                }
                else
                {
                    openSessions[(message.SenderId, message.SessionKey)] = clientSession;
                    // Recorded with Guid.Empty as its paired id, so GetClientSessionSubscriptions
                    // lists it.
                    subscriptions.Add((new ClientSubscription(message.SenderId, message.SessionKey, message.ConnectionString), Guid.Empty));
                }
            }

            var session = clientSession.Session;
            // The response always carries an empty associate list.
            return new LoadSessionMessageResponse(session, new List<Guid>(), session.Items.ToList(), session.Markers.ToList(), session.Constants.ToList(),
                session.LapCollection.ToList(), session.LapCollection.LapItems.ToList(), session.LapCollection.Constants.ToList(),
                session.Maps.ToList(), session.LapCollection.Maps.ToList(), session.ErrorDefinitions.ToList());
        }

        /// <summary>
        /// Answers a client's data request through a parameter data access over the session this
        /// listener loaded for it, on the channels asked for, or all of the parameter's when none.
        /// </summary>
        private MessageBase Read(Guid sessionKey, string parameterIdentifier, IEnumerable<uint> channelIds, Func<ParameterDataAccessBase, MessageBase> read)
        {
            var session = LoadedSession(sessionKey);
            var channels = channelIds?.ToList() ?? new List<uint>();
            // A null or empty channel list means all of the parameter's channels. The access is
            // disposed when this method returns, after the reply is built.
            using var pda = channels.Count > 0 ? session.CreateParameterDataAccess(parameterIdentifier, channels) : session.CreateParameterDataAccess(parameterIdentifier);
            return read(pda);
        }

        private Session LoadedSession(Guid sessionKey)
        {
            lock (locker)
            {
                // The lookup uses the session key alone and takes the first open session with that
                // key, whichever sender opened it. It throws when none is open, and ProcessMessage
                // turns that into an error reply.
                return openSessions.FirstOrDefault(x => x.Key.Item2 == (SessionKey)sessionKey).Value?.Session
                       ?? throw new InvalidOperationException($"Session {sessionKey} is not loaded for a client");
            }
        }

        /// <summary>
        /// Maps times to values, or values to times, through the loaded session's mapper of that
        /// name; the request names no parameter.
        /// </summary>
        private MessageBase MappedValues(MappedValuesRequestMessage request)
        {
            // Mapping goes through the session's primary channel reader, with no parameter named.
            var reader = LoadedSession(request.MessageKey).SessionChannelContext.PrimaryChannelDataReader;
            return request.RequestType == MappingRequestType.Values
                ? new MappedValuesResponseMessage((SessionKey)request.MessageKey, reader.GetMappedValues(request.MapperName, null, request.Times), null)
                : new MappedValuesResponseMessage((SessionKey)request.MessageKey, null, reader.GetMappedTimestamps(request.MapperName, null, request.Values));
        }

        /// <summary>
        /// Samples from the start time in the direction asked for, up to the end time when one is given.
        /// </summary>
        private static MessageBase Samples(PdaSampleRequestMessage request, ParameterDataAccessBase pda)
        {
            ParameterValues values;
            if (request.EndTimestamp == null)
            {
                values = pda.GetSamples(request.MaximumNumberOfSamples, request.StartTimestamp, request.StepDirection);
            }
            else
            {
                // With an end time, the access is positioned at the start time first and then
                // reads forward to the end, up to the maximum count.
                pda.GoTo(request.StartTimestamp);
                values = pda.GetSamplesUntil(request.EndTimestamp.Value, request.MaximumNumberOfSamples);
            }

            return new PdaSampleRequestMessageResponse((SessionKey)request.MessageKey, values.SampleCount, values.Data, values.DataStatus, values.Timestamp);
        }

        /// <summary>
        /// Values at the timestamps asked for, or stepping the sample interval from the start time.
        /// </summary>
        private static MessageBase Data(PdaRequestMessage request, ParameterDataAccessBase pda)
        {
            ParameterValues values;
            if (request.SampleTimestamps != null)
            {
                values = pda.GetData(request.SampleTimestamps, request.SampleMode, request.Interpolate);
            }
            else
            {
                // The position and sample interval must be set before GetNextData, which steps
                // from the current position.
                pda.GoTo(request.StartTime);
                pda.SampleTime = request.SampleInterval;
                values = pda.GetNextData(request.NumberOfSamples, request.SampleMode, request.Interpolate);
            }

            return new PdaRequestMessageResponse((SessionKey)request.MessageKey, values.SampleCount, values.Data, values.DataStatus, values.Timestamp);
        }

        private static MessageBase Statistics(PdaStatisticsRequestMessage request, ParameterDataAccessBase pda)
        {
            var s = pda.GetDataStatistics(request.StartTimestamp, request.Duration, request.Weighted, request.StatisticOption);
            return new PdaStatisticsMessageResponse((SessionKey)request.MessageKey, s.DeltaValue, s.MaximumValue, s.MaximumTime, s.MaximumStatus, s.MinimumValue,
                s.MinimumTime, s.MinimumStatus, s.MeanValue, s.StandardDeviation, s.SumOfSampleValues, s.SumOfSquaredSampleValues, s.NumberOfSamples,
                s.AbsoluteMeanValue, s.SumOfAbsoluteSampleValues, s.StartValue, s.EndValue, s.GeometricMeanValue, s.RegressionInterceptValue,
                s.RegressionSlopeValue, s.RegressionRSquaredValue, s.NumberOfNansSkipped, s.WeightedCount);
        }
    }
}
