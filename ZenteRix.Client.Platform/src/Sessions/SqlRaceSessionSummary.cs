using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain;
using SELNEVO.Core;
using ZenteRix.Api.Data.Sessions;
using SqlRaceSummary = PRIDETIX.SqlRace.Domain.SessionSummary;
using ISessionSummary = ZenteRix.Api.Data.Sessions.ISessionSummary;
using SessionState = ZenteRix.Api.Data.Sessions.SessionState;
using ILap = ZenteRix.Api.Data.ILap;
using ZenteRix.Client.Platform.Data;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// <see cref="ISessionSummary"/> over a SQL Race session summary: a session of a session file ("FileSession")
    /// or of a database, with its details read from the stored session's items.
    /// </summary>
    public sealed class SqlRaceSessionSummary : ISessionSummary
    {
        private readonly SqlRaceSummary summary;
        private readonly Dictionary<string, object> properties;
        private SessionState? state;
        private long? liveStartTime;
        private long? liveEndTime;
        private IReadOnlyList<ILap> liveLaps;

        public SqlRaceSessionSummary(SqlRaceSummary summary, string connectionString, string fileSessionPath)
        {
            this.summary = summary;
            ConnectionString = connectionString;
            FileSessionPath = fileSessionPath;
            properties = summary.Items.GroupBy(i => i.Name).ToDictionary(g => g.Key, g => g.Last().Value);
        }

        public string SessionType => FileSessionPath != null ? "FileSession" : summary.SessionType;

        public string FileSessionPath { get; }

        public string ConnectionString { get; }

        public string VersionUsedToRecord => summary.VersionUsedToRecord;

        public string Identifier => summary.Identifier;

        public IEnumerable<IExtendedAssociateDetail> ExtendedAssociates =>
            summary.ExtendedAssociates.Select(a => new ExtendedAssociateDetail(a.AssociateGroup, a.AssociatedName, a.Version, a.SessionKey)).ToList();

        public IEnumerable<SessionKey> AssociateKeys => summary.Associates.AsNewList();

        public IReadOnlyDictionary<string, object> Properties => properties;

        public SessionKey Key => summary.Key;

        public void AddOrUpdateProperty(string name, object value, bool save)
        {
            properties[name] = value;
            if (save)
            {
                summary.AddOrUpdateSessionDataItem(ToItem(name, value));
            }
        }

        public bool RemoveProperty(string name, bool save)
        {
            if (!properties.Remove(name))
            {
                return false;
            }

            SessionSummaryItemRemoved?.Invoke(this, name);

            if (save)
            {
                foreach (var item in summary.Items.Where(i => i.Name == name).ToList())
                {
                    summary.Items.Remove(item);
                }
            }

            return true;
        }

        /// <summary>
        /// The state the browser set, else the stored session's.
        /// </summary>
        public SessionState State
        {
            get
            {
                if (state != null)
                {
                    return state.Value;
                }

                switch (summary.State)
                {
                    case PRIDETIX.SqlRace.Domain.SessionState.Live: return SessionState.RecordingLive;
                    case PRIDETIX.SqlRace.Domain.SessionState.LiveNotInServer: return SessionState.LiveViewNoConnection;
                    default: return SessionState.Historical;
                }
            }
            set => state = value;
        }

        /// <summary>
        /// The session's "Version" detail.
        /// </summary>
        public string Version => properties.TryGetValue("Version", out var version) ? Convert.ToString(version) : null;

        /// <summary>
        /// The session's "Group" detail.
        /// </summary>
        public string Group => properties.TryGetValue("Group", out var group) ? Convert.ToString(group) : null;

        public bool HasAssociates => summary.ExtendedAssociates.Any();

        /// <summary>
        /// Set by the data source that read the summary when it holds other sessions with the same identifier.
        /// </summary>
        public bool HasAlternates { get; internal set; }

        public long StartTime => liveStartTime ?? summary.StartTime;

        public long EndTime => liveEndTime ?? summary.EndTime;

        public DateTime TimeOfRecording => summary.TimeOfRecording;

        public IReadOnlyList<ILap> Laps => liveLaps ?? SqlRaceLap.Of(summary.Laps.Select(l => (l, Key)));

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

        private static SessionDataItem ToItem(string name, object value)
        {
            switch (value)
            {
                case DateTime date: return new SessionDataItem(name, date);
                case long number: return new SessionDataItem(name, number);
                case int number: return new SessionDataItem(name, (long)number);
                case double number: return new SessionDataItem(name, number);
                case bool flag: return new SessionDataItem(name, flag);
                case byte[] bytes: return new SessionDataItem(name, bytes);
                default: return new SessionDataItem(name, Convert.ToString(value));
            }
        }

        /// <summary>
        /// Raises <see cref="SessionSummaryRefreshed"/>, so that its listeners read the summary again.
        /// </summary>
        public void InvokeRefresh()
        {
            SessionSummaryRefreshed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The properties of the summary read again replace the ones held; <see cref="SessionSummaryRefreshed"/> is raised.
        /// </summary>
        public void RefreshProperties(ISessionSummary sessionSummary)
        {
            properties.Clear();
            foreach (var property in sessionSummary.Properties)
            {
                properties[property.Key] = property.Value;
            }

            SessionSummaryRefreshed?.Invoke(this, EventArgs.Empty);
        }
    }
}
