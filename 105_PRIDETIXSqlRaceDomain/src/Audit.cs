/*
 * Writes audit records through an IAuditRepository that is resolved on each call for the given
 * connection context. Every entry is stamped with the current user and machine names.
 */
using System;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Repositories.Audit;

namespace PRIDETIX.SqlRace.Domain;

static class Audit
{
    /// <summary>
    /// These are read once, when the class is first used, so every entry written here carries the
    /// same user and machine values for the life of the process.
    /// </summary>
    static readonly string UserName = Environment.UserName;
    static readonly string MachineName = Environment.MachineName;

    public static void Write(ISessionContext sessionContext, AuditType auditType, string auditDetails)
    {
        var repository = ServiceLocator.GetInstance<IAuditRepository>(sessionContext.ConnectionContext);

        repository.Write(new AuditEntry(UserName, MachineName, sessionContext.SessionKey, auditType, auditDetails));
    }

    public static void Write(ConnectionContextBase connectionContext, SessionKey sessionKey, AuditType auditType, string auditDetails)
    {
        var repository = ServiceLocator.GetInstance<IAuditRepository>(connectionContext);

        repository.Write(new AuditEntry(UserName, MachineName, sessionKey, auditType, auditDetails));
    }
}
