/*
 * Event data carrying the keys of the sessions involved when a combined session closes.
 */
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain
{
    public class CombinedSessionClosedArgs : EventArgs
    {
        public CombinedSessionClosedArgs(IEnumerable<Guid> sessions)
        {
            Sessions = sessions;
        }

        public IEnumerable<Guid> Sessions { get; private set; }
    }
}
