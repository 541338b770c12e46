namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Whether a connection keeps its sessions in a database (Persistent) or only in memory
    /// (Transient, a connection with no database engine). Local services are registered under
    /// each of the two.
    /// </summary>
    internal enum DataPersistence
    {
        Persistent,
        Transient
    }
}
