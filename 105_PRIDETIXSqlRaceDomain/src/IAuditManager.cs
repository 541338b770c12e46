using System.Collections.Generic;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Reads and clears the audit entries of a database; the session manager is the audit manager.
    /// </summary>
    public interface IAuditManager
    {
        IList<AuditEntry> GetAuditEntries(string connectionString, SessionKey sessionKey);

        IList<AuditEntry> GetAuditEntries(string connectionString);

        void ClearAuditEntries(string connectionString);
    }
}
