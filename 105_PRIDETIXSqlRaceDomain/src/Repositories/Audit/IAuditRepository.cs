/*
 * Declares the connection-specific audit repository, with the same write, read and clear
 * operations as IAuditDal.
 */
using System.Collections;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Repositories.Audit
{
    internal interface IAuditRepository : Domain.Interfaces.IConnectionSpecific
    {
        void Write(AuditEntry auditEntry);
        IList<AuditEntry> GetEntries(SELNEVO.Core.SessionKey sessionKey);
        IList<AuditEntry> GetEntries();
        void ClearEntries();
    }
}
