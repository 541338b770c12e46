/*
 * Holds one audit record: the user and machine, the session, the kind of action and its details.
 * The internal constructor fixes every value except AuditDate, which internal code sets
 * separately.
 */
using System;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain;

public class AuditEntry
{   
    internal AuditEntry(string userName, string machineName, SessionKey sessionKey, AuditType auditType, string auditDetails)
    {
        this.UserName = userName;
        this.MachineName = machineName;
        this.SessionKey = sessionKey;
        this.AuditType = auditType;
        this.AuditDetails = auditDetails;
    }

    public string UserName { get; private set; }
    public string MachineName { get; private set; }
    public SessionKey SessionKey { get; private set; }
    public AuditType AuditType { get; private set; }
    public string AuditDetails { get; private set; }
    public DateTime AuditDate { get; internal set; }

    /// <summary>
    /// AuditDate is left out of this text.
    /// </summary>
    public override string ToString()
    {
        return $"AuditType {AuditType}, AuditDetails {AuditDetails}, SessionKey {SessionKey}, UserName {UserName}, MachineName {MachineName}";
    }
}   
