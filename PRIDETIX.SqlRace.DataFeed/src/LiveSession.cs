namespace PRIDETIX.SqlRace.DataFeed
{
    using System;
    using PRIDETIX.SqlRace.Common;
    using PRIDETIX.SqlRace.DataFeed.Enumerators;
    using PRIDETIX.SqlRace.DataFeed.Interfaces;
    using PRIDETIX.SqlRace.Domain;
    using PRIDETIX.SqlRace.Domain.Remoting.Messages;
    using PRIDETIX.SqlRace.Messaging.Interface;

    /// <summary>
    /// A SQL Race session fed by the messages of a remote one (LiveSessionMessage): the first
    /// creates the session in the database of the connection string, then come its configuration,
    /// data, laps and events, and the end of its data. On the server's link each message is passed
    /// on to the clients as it came, configuration at High priority.
    /// </summary>
    public class LiveSession
    {
        private readonly object sync = new object();
        private readonly string connectionString;
        private readonly ICommunication communication;
        private IClientSession clientSession;
        private bool ended;

        internal LiveSession(string connectionString, ICommunication communication)
        {
            this.connectionString = connectionString;
            this.communication = communication;
            communication.MessageDataReceived += OnMessageDataReceived;
            LiveSessionControlEvent += communication.OnSessionEvent;
        }

        /// <summary>
        /// The local session was created (its key).
        /// </summary>
        public event EventHandler<SessionEventArgs> LocalSessionEvent;

        public event EventHandler<LiveSessionEventArgs> LiveSessionControlEvent;

        /// <summary>
        /// The remote session's key became known with its first message.
        /// </summary>
        public event EventHandler<SessionEventArgs> RemoteSessionEvent;

        /// <summary>
        /// A message of the remote session could not be written (for example channel data without a licence).
        /// </summary>
        public event EventHandler<ExceptionEventArgs> RemoteSessionExceptionEvent;

        /// <summary>
        /// The key of the session whose messages this one takes; Guid.Empty until the first message.
        /// </summary>
        public Guid RemoteKey { get; private set; }

        /// <summary>
        /// Takes one message: a message shorter than its head or of an unknown type throws; one
        /// that cannot be written is reported through RemoteSessionExceptionEvent.
        /// </summary>
        public void ProcessData(byte[] data)
        {
            var message = LiveSessionMessage.Read(data, out var key);
            lock (sync)
            {
                if (RemoteKey == Guid.Empty)
                {
                    RemoteKey = key;
                    RemoteSessionEvent?.Invoke(this, new SessionEventArgs(key));
                }

                if (communication.IsServer)
                {
                    var configuration = message.MessageType == MessageEntityType.CreateSessionMessage || message.MessageType == MessageEntityType.SessionConfigurationMessage;
                    communication.Send(new MessageData(data, configuration ? MessagePriorityType.High : MessagePriorityType.Normal));
                }

                try
                {
                    Apply(message, key);
                }
                catch (Exception exception)
                {
                    Log.Error(exception, "Live session " + key + ": " + message.MessageType + " not written");
                    RemoteSessionExceptionEvent?.Invoke(this, new ExceptionEventArgs(exception));
                }
            }
        }

        /// <summary>
        /// Ends the recording: the session's data ends here and, on the server's link, at the clients.
        /// </summary>
        public void StopRecording()
        {
            lock (sync)
            {
                if (clientSession != null && !ended)
                {
                    ProcessData(LiveSessionMessage.EndData(RemoteKey));
                }
            }
        }

        /// <summary>
        /// Closes the local session and forgets this live session.
        /// </summary>
        public void Close()
        {
            lock (sync)
            {
                clientSession?.Dispose();
                clientSession = null;
            }

            LiveSessionManager.GetInstance().Remove(this);
        }

        /// <summary>
        /// Detaches from the communication link: no more messages from it, no more control events to it.
        /// </summary>
        public void StopController()
        {
            communication.MessageDataReceived -= OnMessageDataReceived;
            LiveSessionControlEvent -= communication.OnSessionEvent;
        }

        private void OnMessageDataReceived(object sender, MessageDataEventArgs e)
        {
            ProcessData(e.Data);
        }

        private Session Session => clientSession?.Session ?? throw new InvalidOperationException("The live session has no session: its first message creates it.");

        private void Apply(MessageBase message, Guid key)
        {
            switch (message.MessageType)
            {
                case MessageEntityType.CreateSessionMessage:
                    var create = (CreateSessionMessage)message;
                    clientSession = SessionManager.CreateSessionManager().CreateSession(connectionString, key, create.Identifier, create.DateRecorded, create.SessionType);
                    ended = false;
                    LocalSessionEvent?.Invoke(this, new SessionEventArgs(key));
                    RaiseControlEvent(LiveSessionControlEventType.RecordingStarted);
                    break;

                case MessageEntityType.SessionConfigurationMessage:
                    var configurationMessage = (SessionConfigurationMessage)message;
                    var configuration = Session.CreateConfiguration();
                    configuration.AddConversions(configurationMessage.Conversions);
                    configuration.AddGroups(configurationMessage.ApplicationGroups);
                    configuration.AddParameterGroups(configurationMessage.ParameterGroups);
                    configuration.AddChannels(configurationMessage.Channels);
                    configuration.AddParameters(configurationMessage.Parameters);
                    configuration.AddEventDefinitions(configurationMessage.EventDefinitions);
                    configuration.Commit();
                    RaiseControlEvent(LiveSessionControlEventType.ConfigFinished);
                    break;

                case MessageEntityType.AddChannelDataMessage:
                    var channelData = (AddChannelDataMessage)message;
                    Session.AddChannelData(channelData.ChannelId, channelData.TimeStamp, channelData.Count, channelData.Data);
                    break;

                case MessageEntityType.LapMessage:
                    foreach (var lap in ((EntityMessage<Lap>)message).Items)
                    {
                        Session.LapCollection.Add(lap);
                    }

                    break;

                case MessageEntityType.EventDataMessage:
                    foreach (var item in ((EntityMessage<Event>)message).Items)
                    {
                        Session.Events.AddEventData(item.EventDefinitionKey, item.GroupName, item.TimeStamp, item.RawData, item.IsEditable, item.StatusText);
                    }

                    break;

                case MessageEntityType.EndData:
                    Session.EndData();
                    ended = true;
                    RaiseControlEvent(LiveSessionControlEventType.RecordingStopped);
                    RaiseControlEvent(LiveSessionControlEventType.RecordingComplete);
                    break;

                default:
                    throw new NotSupportedException("A live session takes no " + message.MessageType + " message.");
            }
        }

        private void RaiseControlEvent(LiveSessionControlEventType type)
        {
            LiveSessionControlEvent?.Invoke(this, new LiveSessionEventArgs(RemoteKey, type));
        }
    }
}
