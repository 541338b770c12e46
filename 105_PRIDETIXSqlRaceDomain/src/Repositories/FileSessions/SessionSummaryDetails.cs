/*
 * Pairs a master session key with the keys of its associate sessions.
 */
using SELNEVO.Core;
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Repositories.FileSessions
{
    public class SessionSummaryDetails
    {
        public Guid MasterSessionKey { get; set; }

        public IList<Guid> AssociateSessionKeys { get; set; }
    }
}
