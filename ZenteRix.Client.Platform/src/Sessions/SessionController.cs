using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain;
using SELNEVO.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Constants;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Client.Platform.Data;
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
        private bool wasLive;

        public SessionController(IClientSession clientSession, ISessionSummary sessionSummary,
            CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier, CompositeSessionIdentifier compositeSessionInstanceIdentifier)
        {
            this.clientSession = clientSession;
            SessionSummary = sessionSummary;
            CompositeSessionContainerInstanceIdentifier = compositeSessionContainerInstanceIdentifier;
            CompositeSessionInstanceIdentifier = compositeSessionInstanceIdentifier;
            wasLive = State != SessionState.Historical;
            clientSession.Session.SessionStatusChangedEventOccurred += OnSessionStatusChanged;
        }

        public Session Session => clientSession.Session;

        public Guid InstanceIdentifier { get; } = Guid.NewGuid();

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
                    default: return SessionState.Historical;
                }
            }
        }

        public ISessionSummary SessionSummary { get; }

        public string SessionType => string.IsNullOrEmpty(Session.SessionType) ? "Session" : Session.SessionType;

        public IEnumerable<IMarker> Markers => Session.Markers.Select(m => new SqlRaceMarker(m)).ToList();

        public IEnumerable<IConstant> Constants => Session.Constants.Select(c => new SqlRaceConstant(c)).ToList();

        public IReadOnlyList<ILap> Laps => SqlRaceLap.Of(Session.LapCollection.Select(l => (l, Key)));

        /// <summary>
        /// Raised once when the session, loaded while live, is no longer live.
        /// </summary>
        public event EventHandler LiveSessionClosed;

        public void Dispose()
        {
            clientSession.Session.SessionStatusChangedEventOccurred -= OnSessionStatusChanged;
            clientSession.Dispose();
        }

        private void OnSessionStatusChanged(object sender, SessionStatusChangedEventArgs e)
        {
            if (wasLive && State == SessionState.Historical)
            {
                wasLive = false;
                LiveSessionClosed?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
