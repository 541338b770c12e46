/*
 * Presents several session summaries as one. Every property and the connection string are read
 * from the first summary given, while AddOrUpdateSessionDataItem writes the item to each summary
 * in turn.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Collections;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Repositories.FileSessions
{
    internal class SessionSummarySynchronizer : ISessionSummary
    {
        private readonly ISessionSummary[] sessionSummaries;

        /// <summary>
        /// The order of the constructor arguments matters, because the first summary answers all
        /// reads.
        /// </summary>
        private ISessionSummary PrimarySessionSummary => sessionSummaries[0];

        /// <summary>
        /// Rejects a null array or a null element. An empty array passes these checks, and any
        /// later property read then throws IndexOutOfRangeException. The array passed in is stored
        /// as it is, not copied.
        /// </summary>
        public SessionSummarySynchronizer(params ISessionSummary[] sessionSummaries)
        {
            if (sessionSummaries == null)
            {
                throw new ArgumentNullException("sessionSummaries is null");
            }
            if (sessionSummaries.Any(sessionSummary => sessionSummary == null))
            {
                throw new ArgumentNullException("sessionSummaries contains null value");
            }

            this.sessionSummaries = sessionSummaries;
        }

        public string Identifier => PrimarySessionSummary.Identifier;

        public DateTime TimeOfRecording => PrimarySessionSummary.TimeOfRecording;

        public long StartTime => PrimarySessionSummary.StartTime;

        public long EndTime => PrimarySessionSummary.EndTime;

        public long FastestLapTime => PrimarySessionSummary.FastestLapTime;

        public SessionKey Key => PrimarySessionSummary.Key;

        public SessionState State => PrimarySessionSummary.State;

        public string SessionType => PrimarySessionSummary.SessionType;

        public IPersistableCollection<SessionDataItem> Items => PrimarySessionSummary.Items;

        public string VersionUsedToRecord => PrimarySessionSummary.VersionUsedToRecord;

        public ReadOnlyCollection<Lap> Laps => PrimarySessionSummary.Laps;

        public IAssociateCollection Associates => PrimarySessionSummary.Associates;

        public IExtendedAssociateCollection ExtendedAssociates => PrimarySessionSummary.ExtendedAssociates;

        public string FileSessionPath => PrimarySessionSummary.FileSessionPath;

        /// <summary>
        /// Each summary gets the same item, in array order. An exception from one summary stops the
        /// loop and leaves the later summaries unchanged.
        /// </summary>
        public void AddOrUpdateSessionDataItem(SessionDataItem item)
        {
            foreach (var summary in sessionSummaries)
            {
                summary.AddOrUpdateSessionDataItem(item);
            }
        }

        public string GetConnectionString()
        {
            return PrimarySessionSummary.GetConnectionString();
        }
    }
}
