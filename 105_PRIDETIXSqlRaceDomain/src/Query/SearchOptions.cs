namespace PRIDETIX.SqlRace.Domain.Query
{
    /// <summary>
    /// Flags to use for searching sessions.
    /// </summary>
    [System.Flags]
    public enum SearchOptions
    {
        /// <summary>
        /// Ignore Associates and Details
        /// </summary>
        None = 0,
        /// <summary>
        /// Retrieve and pull associate session summaries for the session
        /// like Duration and StartTime.
        /// </summary>
        RetrieveAssociateSessionSummaries = 1,
        /// <summary>
        /// Retrieve the session's details by querying the database.
        /// </summary>
        RetrieveSessionDetails = 2
    }
}
