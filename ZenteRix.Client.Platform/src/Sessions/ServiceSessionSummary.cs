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
    public sealed class ServiceSessionSummary : SessionSummaryBase, IServiceSessionSummary
    {
        private readonly Session session;

        public ServiceSessionSummary(Session session, Uri serviceUri)
            : base(session.Details?.ToDictionary(d => d.Key, d => d.Value) ?? new Dictionary<string, object>())
        {
            this.session = session;
            ServiceUri = serviceUri;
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
        public string VersionUsedToRecord => Properties.TryGetValue("VersionString", out var version) ? Convert.ToString(version) : null;

        public string Identifier => session.Identifier;

        /// <summary>
        /// The child sessions the data source read with this one.
        /// </summary>
        internal IReadOnlyList<ServiceSessionSummary> Children { get; set; } = Array.Empty<ServiceSessionSummary>();

        public IEnumerable<IExtendedAssociateDetail> ExtendedAssociates =>
            Children.Select(c => new ExtendedAssociateDetail(c.Group, c.Identifier, int.TryParse(c.Version, out var version) ? version : 0, c.Key)).ToList();

        public IEnumerable<SessionKey> AssociateKeys => session.Children?.Select(ToKey).ToList() ?? new List<SessionKey>();

        public SessionKey Key { get; }

        /// <summary>
        /// Live while the service records.
        /// </summary>
        protected override SessionState StoredState =>
            session.State == SELNEVO.RTA.Model.SessionState.LIVE ? SessionState.RecordingLive : SessionState.Historical;

        public string Version => session.Version;

        public string Group => session.Group;

        public bool HasAssociates => session.Children?.Count > 0;

        protected override long StoredStartTime => session.TimeRange?.StartTime ?? session.StartTimestamp?.DateTime.ToNanoseconds() ?? 0L;

        protected override long StoredEndTime => session.TimeRange?.EndTime ?? session.EndTimestamp?.DateTime.ToNanoseconds() ?? 0L;

        public DateTime TimeOfRecording => (session.StartTimestamp ?? session.Timestamp).DateTime;

        /// <summary>
        /// The session's lap markers (numbered by their identifiers), as SQL Race laps that count for the fastest lap.
        /// </summary>
        protected override IReadOnlyList<ILap> StoredLaps => SqlRaceLap.Of(
            (session.Markers != null && session.Markers.TryGetValue(SessionMarker.Categories.Laps, out var markers) ? markers : new List<SessionMarker>())
            .Select(m => (new PRIDETIX.SqlRace.Domain.Lap(m.StartTime ?? StartTime, Convert.ToInt16(m.Id), 0, m.Label, true), Key)));

        /// <summary>
        /// The key of a session identity; <see cref="SessionKey.Empty"/> when it is no Guid.
        /// </summary>
        internal static SessionKey ToKey(string identity)
        {
            return Guid.TryParse(identity, out var key) ? new SessionKey(key) : SessionKey.Empty;
        }
    }
}
