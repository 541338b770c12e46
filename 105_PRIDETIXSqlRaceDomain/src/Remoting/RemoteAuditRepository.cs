/*
 * Satisfies IAuditRepository for remote connections without storing anything. Write and
 * ClearEntries do nothing, and both GetEntries overloads return a new empty list on every call,
 * whatever session key is given.
 */
using PRIDETIX.SqlRace.Domain.Repositories.Audit;
using SELNEVO.Core;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Remoting
{
    internal class RemoteAuditRepository : IAuditRepository, IConnectionSpecific
    {
        private ConnectionContextBase connectionContext;

        public RemoteAuditRepository(ConnectionContextBase connectionContext)
        {
            this.connectionContext = connectionContext;
        }

        public void Write(AuditEntry auditEntry)
        {
        }

        public IList<AuditEntry> GetEntries(SessionKey sessionKey)
        {
            return new List<AuditEntry>();
        }

        public IList<AuditEntry> GetEntries()
        {
            return new List<AuditEntry>();
        }

        public void ClearEntries()
        {
        }
    }
}
