namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// Where a session is stored: an ATLAS session file (.ssn), a SQL Race file or SQLite store (.ssn2), a SQL Server
    /// database, or a session kind named by its session type (trend sessions, multi-core SQL sessions).
    /// </summary>
    public enum SessionSourceType
    {
        Unknown,
        Atlas,
        Ssn2,
        SqlServer,
        TrendSession,
        MultiCoreSql,

        /// <summary>
        /// A live session (its type reads "Live").
        /// </summary>
        Live
    }
}
