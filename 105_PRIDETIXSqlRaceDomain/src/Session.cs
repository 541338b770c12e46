using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Events;
using PRIDETIX.SqlRace.Domain.Collections;
using PRIDETIX.SqlRace.Domain.IdentifierProcessor;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Repositories.Sessions;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// A session of one connection (SQLite file, SQL Server database or a remote server): its
    /// identity and state, its configuration (Session.Configuration.cs), its data
    /// (Session.Data.cs) and its laps, events, markers and other entities (Session.Entities.cs).
    /// Repositories and data providers come from the service locator for the session's context.
    /// </summary>
    public partial class Session : SessionBase, IDisposable
    {
        private readonly object sync = new object();
        private readonly ConnectionContextBase connectionContext;
        private readonly Guid instanceIdentifier = Guid.NewGuid();
        private IEventAggregator eventAggregator;
        private bool transient;

        /// <summary>
        /// A session read from a database (see the session data access classes).
        /// </summary>
        internal Session(Guid key, string identifier, DateTime timeOfRecording, uint teamId, ConnectionContextBase connectionContext, string sessionType)
            : this(key, identifier, timeOfRecording, teamId, sessionType)
        {
            this.connectionContext = connectionContext;
        }

        /// <summary>
        /// A session described by a server (remote sessions); its context is set afterwards.
        /// </summary>
        internal Session(Guid key, string identifier, DateTime timeOfRecording, uint teamId, string sessionType)
        {
            Key = new SessionKey(key);
            Identifier = identifier;
            OriginalIdentifier = identifier;
            TimeOfRecording = timeOfRecording;
            TeamId = teamId;
            SessionType = sessionType;
            State = SessionState.Historical;
            MergedLaps = new List<Lap>();
        }

        #region Events

        public override event EventHandler<SessionEventArgs> ApplicationGroupsAdded;
        public override event EventHandler<SessionEventArgs> ChannelsAdded;
        public override event EventHandler<SessionEventArgs> ConfigurationProcessed;
        public override event EventHandler<SessionEventArgs> ConversionsAdded;
        public override event EventHandler<ItemErrorArgs> ErrorDataAdded;
        public override event EventHandler<SessionEventArgs> ErrorDefinitionsAdded;
        public override event EventHandler<ItemEventArgs> EventDataAdded;
        public override event EventHandler<SessionEventArgs> EventDefinitionsAdded;
        public override event EventHandler<SessionEventArgs> FunctionParametersAdded;
        public override event EventHandler<SessionEventArgs> FunctionParametersRemoved;
        public override event EventHandler<LapEventArgs> LapCompleted;
        public override event EventHandler<LapEventArgs> LapStarted;
        public override event EventHandler<LapStatisticsEventArgs> LapStatisticsCompleted;
        public override event EventHandler<LapStatisticsEventArgs> LapStatisticsPersisted;
        public override event EventHandler<ItemEventArgs> MarkerAdded;
        public override event EventHandler<MessagingErrorEventArgs> MessagingErrorOccurred;
        public override event EventHandler<SessionEventArgs> NewDataArrived;
        public override event EventHandler<LapEventArgs> NewFastestLap;
        public override event EventHandler<AddChannelDataErrorEventArgs> OnAddChannelDataError;
        public override event EventHandler<SessionEventArgs> ParametersAdded;
        public override event EventHandler<SessionEventArgs> RdaEventDefinitionsChanged;
        public override event EventHandler<SessionEventArgs> RdaParametersChanged;
        public override event EventHandler<SessionClosedArgs> SessionClosed;
        public override event EventHandler<SessionIdentifierChangedEventArgs> SessionIdentifierChangedEventOccurred;
        public override event EventHandler<SessionStartTimeChangedEventArgs> SessionStartTimeChanged;
        public override event EventHandler<SessionStatusChangedEventArgs> SessionStatusChangedEventOccurred;
        public override event EventHandler<EventArgs> TelemetryStarted;
        public override event EventHandler<ItemCanArgs> CanDataAdded;
        public override event EventHandler<SessionDetailChangedEventArgs> SessionDetailChangedEventOccurred;
        public override event EventHandler<SessionNotAvailableEventArgs> SessionNotAvailableEventOccurred;
        public override event EventHandler OnDisposed;

        #endregion

        #region Identity and state

        public override Guid InstanceIdentifier => instanceIdentifier;

        public override string ConnectionString => SessionContext?.ConnectionString ?? connectionContext?.ConnectionString;

        /// <summary>
        /// The server a remote session lives on; null for local sessions.
        /// </summary>
        public IPEndPoint ServerIPEndPoint { get; internal set; }

        internal bool IsRemote => SessionContext?.ConnectionContext?.IsRemote ?? false;

        internal ISessionRepository SessionRepository { get; private set; }

        internal SessionEntityCounters SessionEntityCounters { get; private set; }

        internal SessionEntityCounters Counters => SessionEntityCounters;

        internal FilestreamCounters FilestreamCounters { get; private set; }

        internal RowDataCacheCounters RowDataCacheCounters { get; private set; }

        internal ChannelAddDataCounters ChannelAddDataCounters { get; private set; }

        /// <summary>
        /// Renames the session in its store and tells subscribers.
        /// </summary>
        public void UpdateIdentifier(string identifier)
        {
            if (string.IsNullOrEmpty(identifier))
            {
                throw new ArgumentNullException(nameof(identifier));
            }

            SessionRepository?.UpdateIdentifier(this, identifier);
            UpdateIdentifierInternal(identifier);
        }

        /// <summary>
        /// Takes a new identifier that the store already has (renames reported by a server or made
        /// by a composite session) and raises SessionIdentifierChangedEventOccurred.
        /// </summary>
        internal void UpdateIdentifierInternal(string identifier)
        {
            Identifier = identifier;
            SessionIdentifierChangedEventOccurred?.Invoke(this, new SessionIdentifierChangedEventArgs(identifier, Key));
        }

        /// <summary>
        /// Renames the session in its store without telling subscribers (child sessions renamed
        /// along with their parent).
        /// </summary>
        internal void UpdateIdentifierWithoutRaisingEvent(string identifier)
        {
            SessionRepository?.UpdateIdentifier(this, identifier);
            Identifier = identifier;
        }

        /// <summary>
        /// True for a session associated to a parent under a versioned group: its identifier is
        /// the parent's identifier followed by that version.
        /// </summary>
        internal bool UpdateIdentifierFromParentNeeded
        {
            get
            {
                if (SessionRepository == null)
                {
                    return false;
                }

                return SessionRepository.GetParentSessions(Key).Any(x => !string.IsNullOrEmpty(x.AssociateGroup));
            }
        }

        public override void MarkSessionAsTransient(bool transient)
        {
            this.transient = transient;
            SessionRepository?.MarkAsTransient(Key, transient);
        }

        public override bool GetSessionTransientState()
        {
            return SessionRepository?.GetTransientState(Key, transient) ?? transient;
        }

        #endregion

        #region Dependencies

        /// <summary>
        /// Binds the session to its context: counters, the event aggregator, the session repository
        /// (and its events) and the PDA controller. Called once the context is set, before the
        /// entity collections and data stores are made.
        /// </summary>
        internal void ResolveDependencies(ISessionContext sessionContext)
        {
            SessionContext = sessionContext;
            SessionEntityCounters = new SessionEntityCounters(Identifier);
            FilestreamCounters = new FilestreamCounters(Identifier);
            RowDataCacheCounters = new RowDataCacheCounters(Identifier);
            ChannelAddDataCounters = new ChannelAddDataCounters(Identifier);
            eventAggregator = ServiceLocator.GetInstance<IEventAggregator>();

            SessionRepository = ServiceLocator.GetInstance<ISessionRepository>(sessionContext);
            SessionRepository.SessionStatusChangedEventOccurred += HandleSessionStatusChanged;
            SessionRepository.MessagingErrorOccurred += HandleMessagingError;
            SessionRepository.SessionNotAvailableEventOccurred += HandleSessionNotAvailable;

            ResolvePdaController();
        }

        private void HandleSessionStatusChanged(object sender, SessionStatusChangedEventArgs e)
        {
            if (e.SessionKey != Key)
            {
                return;
            }

            State = e.SessionState;
            SessionStatusChangedEventOccurred?.Invoke(this, e);
        }

        private void HandleMessagingError(object sender, MessagingErrorEventArgs e)
        {
            MessagingErrorOccurred?.Invoke(this, e);
        }

        private void HandleSessionNotAvailable(object sender, SessionNotAvailableEventArgs e)
        {
            SessionNotAvailableEventOccurred?.Invoke(this, e);
        }

        #endregion

        #region Close and dispose

        /// <summary>
        /// Writes what is held in memory and ends the session's data: a live session becomes historical in its store.
        /// </summary>
        public void EndData()
        {
            Flush();
            if (State == SessionState.Live || State == SessionState.LiveNotInServer)
            {
                State = SessionState.Historical;
            }

            SessionRepository?.EndData(Key);
        }

        /// <summary>
        /// Writes what is held in memory, marks a live session closed in its store and raises
        /// SessionClosed.
        /// </summary>
        internal void Close()
        {
            if (Disposed)
            {
                return;
            }

            Flush();

            if (State == SessionState.Live || State == SessionState.LiveNotInServer)
            {
                State = SessionState.Historical;
            }

            SessionRepository?.Close(Key);
            SessionClosed?.Invoke(this, new SessionClosedArgs(Key, SessionContext?.ConnectionContext ?? connectionContext));
        }

        public void Dispose()
        {
            if (Disposed)
            {
                return;
            }

            InternalDispose();
            OnDisposed?.Invoke(this, EventArgs.Empty);
        }

        internal override void InternalDispose()
        {
            lock (sync)
            {
                if (Disposed)
                {
                    return;
                }

                Disposed = true;
            }

            if (SessionRepository != null)
            {
                SessionRepository.SessionStatusChangedEventOccurred -= HandleSessionStatusChanged;
                SessionRepository.MessagingErrorOccurred -= HandleMessagingError;
                SessionRepository.SessionNotAvailableEventOccurred -= HandleSessionNotAvailable;
            }

            DisposeEntities();
            DisposeData();
        }

        private void ThrowIfDisposed()
        {
            if (Disposed)
            {
                throw new ObjectDisposedException(nameof(Session), $"Session {Key} has been closed");
            }
        }

        #endregion

        /// <summary>
        /// Resolves an identifier template against this session: date tags (%Y, %m, %d, %H, %M,
        /// %S) from the time of recording, session detail tags (%c, %r, ...) from the session
        /// items of that name, and $name$ from the session constant or session item of that name.
        /// Names that the session does not have are left as they are.
        /// </summary>
        public override string ResolveString(string unresolvedIdentifier)
        {
            if (string.IsNullOrEmpty(unresolvedIdentifier))
            {
                return unresolvedIdentifier;
            }

            string resolved = ResolveIdentifier.FormatDateInIdentifier(unresolvedIdentifier, TimeOfRecording);

            foreach (var tag in ResolveIdentifier.PredefinedSessionDetailTags)
            {
                if (resolved.Contains(tag.Key))
                {
                    var value = FindSessionValue(tag.Value);
                    if (value != null)
                    {
                        resolved = resolved.Replace(tag.Key, value);
                    }
                }
            }

            foreach (var name in ResolveIdentifier.ExtractParameterNames(resolved).Distinct().ToList())
            {
                var value = FindSessionValue(name);
                if (value != null)
                {
                    resolved = resolved.Replace("$" + name + "$", value);
                }
            }

            return resolved;
        }

        private string FindSessionValue(string name)
        {
            SessionDataItem item = Constants?.FirstOrDefault(x => x.Name == name);
            if (item == null)
            {
                item = Items?.FirstOrDefault(x => x.Name == name);
            }

            return item?.Value == null ? null : Convert.ToString(item.Value, CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return $"Session {Identifier} ({Key}), State {State}";
        }
    }
}
