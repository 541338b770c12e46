namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// The database engine a connection string names: "DbEngine=SQLite" selects SQLite, any
    /// other connection string is SQL Server; None is a connection with no database (a file or a
    /// transient session).
    /// </summary>
    public enum DbEngine
    {
        None,
        SQLServer,
        SqLite
    }
}
