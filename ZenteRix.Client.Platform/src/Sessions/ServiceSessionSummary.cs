using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Common.Extensions;
using SELNEVO.Core;
using SELNEVO.RTA.Model;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Client.Platform.Data;
using ILap = ZenteRix.Api.Data.ILap;
using SessionState = ZenteRix.Api.Data.Sessions.SessionState;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// <see cref="IServiceSessionSummary"/> over a session listed by a data service: its identity (a Guid, also its key),
    /// its details, times and lap markers. The service's API writes no details, so details are kept here only.
    /// </summary>
    public sealed class ServiceSessionSummary : IServiceSessionSummary
    {
        private readonly Session session;
        private readonly Dictionary<string, object> properties;
        private SessionState? state;
        private long? liveStartTime;
        private long? liveEndTime;
        private IReadOnlyList<ILap> liveLaps;

        public ServiceSessionSummary(Session session, Uri serviceUri)
        {
            this.session = session;
            ServiceUri = serviceUri;
            properties = session.Details?.ToDictionary(d => d.Key, d => d.Value) ?? new Dictionary<string, object>();
            Key = ToKey(session.Identity);
        }

        public string Identity => session.Identity;

        public Uri ServiceUri { get; }

        public string SessionType => session.Type;

        public string FileSessionPath => null;

        public string ConnectionString => null;

        /// <summary>
        /// The session's "VersionString" detail.
        /// </summary>
        public string VersionUsedToRecord => properties.TryGetValue("VersionString", out var version) ? Convert.ToString(version) : null;

        public string Identifier => session.Identifier;

        /// <summary>
        /// The child sessions the data source read with this one.
        /// </summary>
        internal IReadOnlyList<ServiceSessionSummary> Children { get; set; } = Array.Empty<ServiceSessionSummary>();

        public IEnumerable<IExtendedAssociateDetail> ExtendedAssociates =>
            Children.Select(c => new ExtendedAssociateDetail(c.Group, c.Identifier, int.TryParse(c.Version, out var version) ? version : 0, c.Key)).ToList();

        public IEnumerable<SessionKey> AssociateKeys => session.Children?.Select(ToKey).ToList() ?? new List<SessionKey>();

        public IReadOnlyDictionary<string, object> Properties => properties;

        public SessionKey Key { get; }

        public void AddOrUpdateProperty(string name, object value, bool save)
        {
            properties[name] = value;
        }

        public bool RemoveProperty(string name, bool save)
        {
            if (!properties.Remove(name))
            {
                return false;
            }

            SessionSummaryItemRemoved?.Invoke(this, name);
            return true;
        }

        /// <summary>
        /// The state the browser set, else the service's: live while it records.
        /// </summary>
        public SessionState State
        {
            get => state ?? (session.State == SELNEVO.RTA.Model.SessionState.LIVE ? SessionState.RecordingLive : SessionState.Historical);
            set => state = value;
        }

        public string Version => session.Version;

        public string Group => session.Group;

        public bool HasAssociates => session.Children?.Count > 0;

        /// <summary>
        /// Set by the data source that read the summary when it holds other sessions with the same identifier.
        /// </summary>
        public bool HasAlternates { get; internal set; }

        public long StartTime => liveStartTime ?? session.TimeRange?.StartTime ?? session.StartTimestamp?.DateTime.ToNanoseconds() ?? 0L;

        public long EndTime => liveEndTime ?? session.TimeRange?.EndTime ?? session.EndTimestamp?.DateTime.ToNanoseconds() ?? 0L;

        public DateTime TimeOfRecording => (session.StartTimestamp ?? session.Timestamp).DateTime;

        /// <summary>
        /// The session's lap markers (numbered by their identifiers), as SQL Race laps that count for the fastest lap.
        /// </summary>
        public IReadOnlyList<ILap> Laps => liveLaps ?? SqlRaceLap.Of(
            (session.Markers != null && session.Markers.TryGetValue(SessionMarker.Categories.Laps, out var markers) ? markers : new List<SessionMarker>())
            .Select(m => (new PRIDETIX.SqlRace.Domain.Lap(m.StartTime ?? StartTime, Convert.ToInt16(m.Id), 0, m.Label, true), Key)));

        public event EventHandler SessionSummaryRefreshed;

        public event EventHandler<string> SessionSummaryItemRemoved;

        public void AddOrUpdateTransientProperty(string name, object value)
        {
            AddOrUpdateProperty(name, value, false);
        }

        public void UpdateLiveSessionDetails(long startTime, long endTime, IReadOnlyList<ILap> laps)
        {
            liveStartTime = startTime;
            liveEndTime = endTime;
            liveLaps = laps;
            SessionSummaryRefreshed?.Invoke(this, EventArgs.Empty);
        }

        public void InvokeRefresh()
        {
            SessionSummaryRefreshed?.Invoke(this, EventArgs.Empty);
        }

        public void RefreshProperties(ISessionSummary sessionSummary)
        {
            properties.Clear();
            foreach (var property in sessionSummary.Properties)
            {
                properties[property.Key] = property.Value;
            }

            SessionSummaryRefreshed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The key of a session identity; <see cref="SessionKey.Empty"/> when it is no Guid.
        /// </summary>
        internal static SessionKey ToKey(string identity)
        {
            return Guid.TryParse(identity, out var key) ? new SessionKey(key) : SessionKey.Empty;
        }
    }
}
