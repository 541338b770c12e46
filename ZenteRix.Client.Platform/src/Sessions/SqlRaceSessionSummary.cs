using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Domain.Collections;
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
    public sealed class SqlRaceSessionSummary : SessionSummaryBase, ISessionSummary
    {
        private readonly SqlRaceSummary summary;

        public SqlRaceSessionSummary(SqlRaceSummary summary, string connectionString, string fileSessionPath)
            : base(summary.Items.GroupBy(i => i.Name).ToDictionary(g => g.Key, g => g.Last().Value))
        {
            this.summary = summary;
            ConnectionString = connectionString;
            FileSessionPath = fileSessionPath;
        }

        /// <summary>
        /// Any summary with a file path reports "FileSession", whatever type SQL Race gives it.
        /// </summary>
        public string SessionType => FileSessionPath != null ? "FileSession" : summary.SessionType;

        public string FileSessionPath { get; }

        public string ConnectionString { get; }

        public string VersionUsedToRecord => summary.VersionUsedToRecord;

        public string Identifier => summary.Identifier;

        public IEnumerable<IExtendedAssociateDetail> ExtendedAssociates =>
            summary.ExtendedAssociates.Select(a => new ExtendedAssociateDetail(a.AssociateGroup, a.AssociatedName, a.Version, a.SessionKey)).ToList();

        public IEnumerable<SessionKey> AssociateKeys => summary.Associates.AsNewList();

        public SessionKey Key => summary.Key;

        public override void AddOrUpdateProperty(string name, object value, bool save)
        {
            base.AddOrUpdateProperty(name, value, save);
            // The base updates the in-memory property first; the stored items change only when
            // save is set, and an item with the same name is the one replaced.
            if (save)
            {
                var item = ToItem(name, value);
                StoredItems.Overwrite(item, i => i.Name == item.Name);
            }
        }

        public override bool RemoveProperty(string name, bool save)
        {
            // When the base had no such property, nothing is removed from the store either.
            if (!base.RemoveProperty(name, save))
            {
                return false;
            }

            if (save)
            {
                var items = StoredItems;
                // Every item of that name goes, since duplicates can exist. The list is copied
                // first because the collection changes while the items are removed.
                foreach (var item in items.Where(i => i.Name == name).ToList())
                {
                    items.Remove(item);
                }
            }

            return true;
        }

        /// <summary>
        /// The details where the session keeps them: the open session's, stored with it, while it is loaded; else the
        /// summary's (a summary read from a session file or a SQLite database holds its items in memory only).
        /// </summary>
        private IPersistableCollection<SessionDataItem> StoredItems =>
            (IPersistableCollection<SessionDataItem>)SessionManager.CreateSessionManager().GetActiveSessions(s => s.Key == Key).Values.FirstOrDefault()?.Items
            ?? summary.Items;

        protected override SessionState StoredState
        {
            get
            {
                // Only the two live states map across; every other state reads as Historical.
                switch (summary.State)
                {
                    case PRIDETIX.SqlRace.Domain.SessionState.Live: return SessionState.RecordingLive;
                    case PRIDETIX.SqlRace.Domain.SessionState.LiveNotInServer: return SessionState.LiveViewNoConnection;
                    default: return SessionState.Historical;
                }
            }
        }

        /// <summary>
        /// The session's "Version" detail.
        /// </summary>
        public string Version => Properties.TryGetValue("Version", out var version) ? Convert.ToString(version) : null;

        /// <summary>
        /// The session's "Group" detail.
        /// </summary>
        public string Group => Properties.TryGetValue("Group", out var group) ? Convert.ToString(group) : null;

        public bool HasAssociates => summary.ExtendedAssociates.Any();

        protected override long StoredStartTime => summary.StartTime;

        protected override long StoredEndTime => summary.EndTime;

        public DateTime TimeOfRecording => summary.TimeOfRecording;

        /// <summary>
        /// Each lap is paired with this session's key.
        /// </summary>
        protected override IReadOnlyList<ILap> StoredLaps => SqlRaceLap.Of(summary.Laps.Select(l => (l, Key)));

        private static SessionDataItem ToItem(string name, object value)
        {
            // DateTime, long, int, double, bool and byte[] are stored as their own types; any
            // other type, such as float or decimal, is stored as its string.
            switch (value)
            {
                case DateTime date: return new SessionDataItem(name, date);
                case long number: return new SessionDataItem(name, number);
                case int number: return new SessionDataItem(name, number);
                case double number: return new SessionDataItem(name, number);
                case bool flag: return new SessionDataItem(name, flag);
                case byte[] bytes: return new SessionDataItem(name, bytes);
                default: return new SessionDataItem(name, Convert.ToString(value));
            }
        }
    }
}
