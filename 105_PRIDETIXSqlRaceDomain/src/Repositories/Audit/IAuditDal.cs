/*
 * Declares audit entry storage: writing one entry, reading all entries or those of one session,
 * and clearing them.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Repositories.Audit
{
    internal interface IAuditDal
    {
        void ClearEntries();
        IList<AuditEntry> GetEntries();
        IList<AuditEntry> GetEntries(SELNEVO.Core.SessionKey sessionKey);
        void Write(AuditEntry auditEntry);
    }
}
