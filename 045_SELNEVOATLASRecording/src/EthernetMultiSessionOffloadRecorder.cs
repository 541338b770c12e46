using System.Collections.Generic;
using System.Linq;

namespace SELNEVO.ATLAS.Recording
{
    /// <summary>
    /// Offloads several logged sessions of a car's units at once: it lists the sessions that the
    /// picked units hold, the user selects some, and each offload reports its progress. The
    /// lists come from the units; none answers here, so each unit lists no session.
    /// </summary>
    public sealed class EthernetMultiSessionOffloadRecorder : EthernetRecorderModule
    {
        private readonly Dictionary<string, UnitSessions> sessionsByUnit = new Dictionary<string, UnitSessions>();

        internal EthernetMultiSessionOffloadRecorder()
            : base("Ethernet multi-session offload recorder")
        {
        }

        public override bool AutoRecordAvailable => false;

        /// <summary>
        /// The sessions of each picked unit, by unit.
        /// </summary>
        public IList<UnitSessions> GetSessionsToOffload()
        {
            foreach (UnitDef unit in SelectedUnits)
            {
                if (!sessionsByUnit.ContainsKey(unit.UnitIP))
                {
                    sessionsByUnit[unit.UnitIP] = new UnitSessions(unit, new List<OffloadSessionInfo>());
                }
            }

            return SelectedUnits.Select(unit => sessionsByUnit[unit.UnitIP]).ToList();
        }

        public void UpdateOffloadSessionSelectedState(string type, string unit, ushort sessionId, bool isSelected)
        {
            OffloadSessionInfo session = Find(type, unit, sessionId);
            if (session != null)
            {
                session.IsSelected = isSelected;
            }
        }

        /// <summary>
        /// The percentage offloaded of a session: 100 once offloaded, else 0 (no offload runs
        /// without a unit to offload from).
        /// </summary>
        public int GetProgressInfo(string type, string unit, ushort sessionId)
        {
            return Find(type, unit, sessionId)?.IsOffloaded == true ? 100 : 0;
        }

        private OffloadSessionInfo Find(string type, string unit, ushort sessionId)
        {
            return sessionsByUnit.TryGetValue(unit, out UnitSessions unitSessions)
                ? unitSessions.Sessions.FirstOrDefault(x => x.RunTypeNumber == type && x.SessionId == sessionId)
                : null;
        }
    }
}
