using System;
using System.Collections.Generic;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Repositories.CAN;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Raised when CAN frames have been added to a session.
    /// </summary>
    public class ItemCanArgs : EventArgs
    {
        public ItemCanArgs(SessionKey sessionKey, IReadOnlyList<CanInstance> canInstances)
        {
            SessionKey = sessionKey;
            CanInstances = canInstances;
        }

        public SessionKey SessionKey { get; }

        public IReadOnlyList<CanInstance> CanInstances { get; }
    }
}
