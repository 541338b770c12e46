using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Collections;
using PRIDETIX.SqlRace.Domain.FileSession;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// What a session file tells about its session before the session is loaded: its details,
    /// laps, constants and items as the file's loader reads them, and where the file is.
    /// </summary>
    public class FileSessionSummary : ISessionSummary
    {
        private readonly IAssociateCollection associates = new UnpersistedAssociateCollection();
        private readonly IExtendedAssociateCollection extendedAssociates = new UnpersistedExtendedAssociateCollection();

        public FileSessionSummary(SessionKey key, string fileSessionPath, ISessionInformation sessionInformation)
        {
            Key = key;
            FileSessionPath = fileSessionPath;
            Identifier = sessionInformation.Identifier;
            TimeOfRecording = sessionInformation.TimeOfRecording;
            StartTime = sessionInformation.StartTime;
            EndTime = sessionInformation.EndTime;
            OwnerId = sessionInformation.OwnerId;
            Laps = sessionInformation.Laps?.ToList() ?? new List<Lap>();
            Constants = sessionInformation.Constants?.ToList() ?? new List<Constant>();
            Items = sessionInformation.SessionDataItems?.ToList() ?? new List<SessionDataItem>();
            Markers = sessionInformation.Markers?.ToList() ?? new List<Marker>();
            SessionType = WellKnownSessionTypes.FileSession;
            VersionUsedToRecord = string.Empty;
        }

        public SessionKey Key { get; }

        public string FileSessionPath { get; }

        public string Identifier { get; }

        public DateTime TimeOfRecording { get; }

        public long StartTime { get; }

        public long EndTime { get; }

        public string SessionType { get; }

        public string VersionUsedToRecord { get; internal set; }

        public SessionState State { get; internal set; }

        /// <summary>
        /// Id of the session's row in the database the file is indexed in.
        /// </summary>
        public int SessionId { get; internal set; }

        /// <summary>
        /// Licence owner the file was recorded for.
        /// </summary>
        public uint OwnerId { get; internal set; }

        /// <summary>
        /// True for an associate file (a file kept beside a main session file).
        /// </summary>
        public bool IsAssociate { get; internal set; }

        /// <summary>
        /// The loader that read the file.
        /// </summary>
        internal ISessionLoader SessionLoader { get; set; }

        public List<Lap> Laps { get; }

        public List<Constant> Constants { get; }

        public List<SessionDataItem> Items { get; }

        public List<Marker> Markers { get; }

        /// <summary>
        /// Shortest time of the laps that count for fastest lap; long.MaxValue when none does.
        /// </summary>
        public long FastestLapTime
        {
            get
            {
                var lapTimes = Laps.Where(x => x.CountForFastestLap && x.LapTime.HasValue).Select(x => x.LapTime.Value).ToList();
                return lapTimes.Count == 0 ? long.MaxValue : lapTimes.Min();
            }
        }

        public IAssociateCollection Associates => associates;

        public IExtendedAssociateCollection ExtendedAssociates => extendedAssociates;

        ReadOnlyCollection<Lap> ISessionSummary.Laps => Laps.AsReadOnly();

        IPersistableCollection<SessionDataItem> ISessionSummary.Items => new SessionDataItemsCollection<SessionDataItem>(null, null, null, Items);

        /// <summary>
        /// Items are matched by name: an item with a name already present replaces it.
        /// </summary>
        public void AddOrUpdateSessionDataItem(SessionDataItem item)
        {
            Items.RemoveAll(x => x.Name == item.Name);
            Items.Add(item);
        }

        /// <summary>
        /// The connection of the session while it is open; otherwise the file it is read from.
        /// </summary>
        public string GetConnectionString()
        {
            return SessionManager.CreateSessionManager().GetActiveSessionConnectionString(Key) ?? FileSessionPath;
        }

        public override string ToString()
        {
            return $"FileSessionSummary {Identifier} ({Key}) {FileSessionPath}";
        }
    }
}
