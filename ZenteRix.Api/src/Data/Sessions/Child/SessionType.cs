namespace ZenteRix.Api.Data.Sessions.Child
{
    /// <summary>
    /// The kind of a session as its summary names it (<see cref="ISessionSummary.SessionType"/>).
    /// </summary>
    public enum SessionType
    {
        /// <summary>
        /// An original ATLAS session file (.ssn): read only, it is not exported.
        /// </summary>
        Genuine
    }
}
