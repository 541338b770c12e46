using System.Collections.Generic;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// A session summary read from a find response, together with the associate keys, laps and
    /// session items that the summary serializer reads alongside it.
    /// </summary>
    internal class SessionSummaryData
    {
        public SessionSummaryData(SessionSummary sessionSummary, List<SessionKey> associates, IList<Lap> laps, IList<SessionDataItem> sessionItems)
        {
            SessionSummary = sessionSummary;
            Associates = associates;
            Laps = laps;
            SessionItems = sessionItems;
        }

        public SessionSummary SessionSummary { get; }

        public List<SessionKey> Associates { get; }

        public IList<Lap> Laps { get; }

        public IList<SessionDataItem> SessionItems { get; }
    }
}
