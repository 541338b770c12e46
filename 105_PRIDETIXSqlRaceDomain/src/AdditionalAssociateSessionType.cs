namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// How the additional sessions of a load were given: none, as keys with their own connection
    /// strings (Dictionary), or as keys on the main connection (Enumerable).
    /// </summary>
    internal enum AdditionalAssociateSessionType
    {
        None,
        Dictionary,
        Enumerable
    }
}
