namespace PRIDETIX.SqlRace.Domain;

/// <summary>
/// The byte backing keeps each audit state to one byte, and Unknown is the default value of an
/// unset field.
/// </summary>
public enum AuditType : byte
{
    /// <summary>
    /// Record has an unknown audit state
    /// </summary>
    Unknown,

    /// <summary>
    /// Record has been created on today's date
    /// </summary>
    Created,

    /// <summary>
    /// Record has been amended on today's date
    /// </summary>
    Amended,
    
    /// <summary>
    /// Record has been deleted on today's date
    /// </summary>
    Deleted
}
