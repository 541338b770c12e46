namespace ZenteRix.Api.Configuration
{
    /// <summary>
    /// A database the user connects to for sessions (a SQL Server database or a SQLite file under a root path).
    /// </summary>
    public interface IDatabaseConnection
    {
        string FriendlyName { get; }

        string ServerName { get; }

        string DatabaseName { get; }

        string ConnectionString { get; }

        bool IsSqlite { get; }

        bool IsDatabaseStoredRootPath { get; }

        string RootPath { get; }
    }
}
