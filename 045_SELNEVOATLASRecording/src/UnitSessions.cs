using System.Collections.Generic;

namespace SELNEVO.ATLAS.Recording
{
    /// <summary>
    /// The sessions that one unit holds.
    /// </summary>
    public class UnitSessions
    {
        public UnitSessions(UnitDef unit, IList<OffloadSessionInfo> sessions)
        {
            Unit = unit;
            Sessions = sessions;
        }

        public UnitDef Unit { get; }

        public IList<OffloadSessionInfo> Sessions { get; }
    }
}
