namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// What happened to a session of a composite session.
    /// </summary>
    public enum CompositeSessionEventType
    {
        SessionAdded,
        SessionRemoved
    }
}
