using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain;
using SELNEVO.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Constants;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Model;
using ZenteRix.Client.Platform.Data;
using ZenteRix.Client.Platform.Data.Parameters;
using IParameter = ZenteRix.Api.Data.Parameters.IParameter;
using SessionState = ZenteRix.Api.Data.Sessions.SessionState;
using ISessionSummary = ZenteRix.Api.Data.Sessions.ISessionSummary;
using ILap = ZenteRix.Api.Data.ILap;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// <see cref="ISessionController"/> over a SQL Race session loaded through <see cref="SessionManager"/>;
    /// disposing it closes the session.
    /// </summary>
    public sealed class SessionController : ISessionController, IDisposable
    {
        private readonly IClientSession clientSession;
        private readonly List<SessionKey> loadedAssociates = new List<SessionKey>();
        private bool wasLive;

        public SessionController(IClientSession clientSession, ISessionSummary sessionSummary,
            CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier, CompositeSessionIdentifier compositeSessionInstanceIdentifier,
            Guid instanceIdentifier = default)
        {
            this.clientSession = clientSession;
            // The default Guid.Empty means a fresh identifier for this load.
            InstanceIdentifier = instanceIdentifier == Guid.Empty ? Guid.NewGuid() : instanceIdentifier;
            SessionSummary = sessionSummary;
            CompositeSessionContainerInstanceIdentifier = compositeSessionContainerInstanceIdentifier;
            CompositeSessionInstanceIdentifier = compositeSessionInstanceIdentifier;
            // Both Live and LiveNotInServer count as live. Taken before subscribing, so the first
            // status change is compared with the state at load.
            wasLive = State != SessionState.Historical;
            // The session's events hold this controller until Dispose removes these handlers.
            clientSession.Session.SessionStatusChangedEventOccurred += OnSessionStatusChanged;
            clientSession.Session.SessionDetailChangedEventOccurred += OnSessionDetailChanged;
            clientSession.Session.SessionIdentifierChangedEventOccurred += OnSessionIdentifierChanged;
        }

        public Session Session => clientSession.Session;

        /// <summary>
        /// New for each load; a session a workbook loads again keeps the one saved with the workbook.
        /// </summary>
        public Guid InstanceIdentifier { get; }

        public CompositeSessionContainerIdentifier CompositeSessionContainerInstanceIdentifier { get; }

        public CompositeSessionIdentifier CompositeSessionInstanceIdentifier { get; }

        public SessionKey Key => Session.Key;

        public string Name => Session.Identifier;

        public long StartTime => Session.StartTime;

        public long EndTime => Session.EndTime;

        public SessionState State
        {
            get
            {
                switch (Session.State)
                {
                    case PRIDETIX.SqlRace.Domain.SessionState.Live: return SessionState.RecordingLive;
                    case PRIDETIX.SqlRace.Domain.SessionState.LiveNotInServer: return SessionState.LiveViewNoConnection;
                    // Every other SQL Race state reads as Historical, so any non-live state ends
                    // the live phase.
                    default: return SessionState.Historical;
                }
            }
        }

        public ISessionSummary SessionSummary { get; }

        public IReadOnlyCollection<SessionKey> LoadedAssociates
        {
            get
            {
                // A locked copy, since AddLoadedAssociate may run on another thread; duplicate
                // keys are kept.
                lock (loadedAssociates)
                {
                    return loadedAssociates.ToList();
                }
            }
        }

        /// <summary>
        /// Notes an associated session loaded with this one.
        /// </summary>
        internal void AddLoadedAssociate(SessionKey sessionKey)
        {
            lock (loadedAssociates)
            {
                loadedAssociates.Add(sessionKey);
            }
        }

        /// <summary>
        /// A new model on every read; ConnectionString is null when there is no summary.
        /// </summary>
        public SessionModel SessionModel => new SessionModel { Key = Key, InstanceIdentifier = InstanceIdentifier, ConnectionString = SessionSummary?.ConnectionString };

        /// <summary>
        /// The session's parameter; its composite session key is left for the caller to set.
        /// </summary>
        public IParameter GetParameter(string identifier)
        {
            var parameter = Session.GetParameterOrDefault(identifier);
            // Null when the session has no such parameter; each call wraps it anew.
            return parameter == null ? null : new SqlRaceParameter(parameter, Session, CompositeSessionKey.Empty);
        }

        /// <summary>
        /// A null or empty session type reads as "Session".
        /// </summary>
        public string SessionType => string.IsNullOrEmpty(Session.SessionType) ? "Session" : Session.SessionType;

        /// <summary>
        /// Materialised, so one read wraps every marker once instead of on each enumeration.
        /// </summary>
        public IEnumerable<IMarker> Markers => Session.Markers.Select(m => new SqlRaceMarker(m)).ToList();

        public IEnumerable<IConstant> Constants => Session.Constants.Select(c => new SqlRaceConstant(c)).ToList();

        public IReadOnlyList<ILap> Laps => SqlRaceLap.Of(Session.LapCollection.Select(l => (l, Key)));

        public IEnumerable<ZenteRix.Api.Utilities.ICanInstance> GetCanDataSamples(ushort busId, long time, ZenteRix.Api.Data.Request.SampleDirection direction)
        {
            // One sample is asked for; Next steps forward and any other direction steps in
            // reverse.
            return Session.CanData.GetCanDataSamples(busId, time, 1, direction == ZenteRix.Api.Data.Request.SampleDirection.Next
                    ? PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators.StepDirection.Forward
                    : PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators.StepDirection.Reverse)
                .Select(c => new SqlRaceCanInstance(c)).ToList();
        }

        /// <summary>
        /// Raised once when the session, loaded while live, is no longer live.
        /// </summary>
        public event EventHandler LiveSessionClosed;

        public void Dispose()
        {
            // Handlers are removed before the client session is disposed, so none runs while it
            // closes.
            clientSession.Session.SessionStatusChangedEventOccurred -= OnSessionStatusChanged;
            clientSession.Session.SessionDetailChangedEventOccurred -= OnSessionDetailChanged;
            clientSession.Session.SessionIdentifierChangedEventOccurred -= OnSessionIdentifierChanged;
            clientSession.Dispose();
        }

        public event EventHandler StateChanged;

        public event EventHandler<ZenteRix.Api.Data.Sessions.SessionDetailChangedEventArgs> SessionDetailChanged;

        private void OnSessionDetailChanged(object sender, PRIDETIX.SqlRace.Domain.SessionDetailChangedEventArgs e)
        {
            SessionDetailChanged?.Invoke(this, new ZenteRix.Api.Data.Sessions.SessionDetailChangedEventArgs(e.SessionDetailItem.Key, e.SessionDetailItem.Value));
        }

        /// <summary>
        /// A session loaded while live whose data were ended since (a recorder ends its session's data and then tells
        /// its new state): its state and <see cref="LiveSessionClosed"/> are announced once.
        /// </summary>
        internal void AnnounceLiveEnded()
        {
            if (wasLive && State == SessionState.Historical)
            {
                // Cleared before raising, so this and the status handler announce the end at most
                // once between them.
                wasLive = false;
                // Here StateChanged is raised only when the live phase ends, unlike the status
                // handler.
                StateChanged?.Invoke(this, EventArgs.Empty);
                LiveSessionClosed?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The session was renamed (the new identifier and the session's key).
        /// </summary>
        public event EventHandler<SessionIdentifierChangedEventArgs> IdentifierChanged;

        private void OnSessionIdentifierChanged(object sender, SessionIdentifierChangedEventArgs e)
        {
            IdentifierChanged?.Invoke(this, e);
        }

        private void OnSessionStatusChanged(object sender, SessionStatusChangedEventArgs e)
        {
            // Raised for every status change, before the live check, so on the ending change
            // StateChanged comes before LiveSessionClosed.
            StateChanged?.Invoke(this, EventArgs.Empty);
            if (wasLive && State == SessionState.Historical)
            {
                wasLive = false;
                LiveSessionClosed?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
