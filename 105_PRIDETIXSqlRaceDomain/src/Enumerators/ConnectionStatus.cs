namespace PRIDETIX.SqlRace.Domain.Enumerators
{
    /// <summary>
    /// Result of testing a connection: Empty before or while testing, Valid when the database and
    /// its file storage answer, Inaccessible when only the file storage fails, Invalid when the
    /// database cannot be reached.
    /// </summary>
    public enum ConnectionStatus
    {
        Empty = 0,
        Valid,
        Inaccessible,
        Invalid
    }
}
