using System.Collections.Generic;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Repositories.Audit
{
    /// <summary>
    /// The audit entries of a database, written and read through the audit data access of its
    /// engine.
    /// </summary>
    internal class AuditRepository : IAuditRepository
    {
        private readonly ConnectionContextBase connectionContext;

        public AuditRepository(ConnectionContextBase connectionContext)
        {
            this.connectionContext = connectionContext;
        }

        public void Write(AuditEntry auditEntry)
        {
            Dal().Write(auditEntry);
        }

        public IList<AuditEntry> GetEntries(SessionKey sessionKey)
        {
            return Dal().GetEntries(sessionKey);
        }

        public IList<AuditEntry> GetEntries()
        {
            return Dal().GetEntries();
        }

        public void ClearEntries()
        {
            Dal().ClearEntries();
        }

        private IAuditDal Dal()
        {
            return DataAccessFactory.GetInstance<IAuditDal>(connectionContext);
        }
    }
}
