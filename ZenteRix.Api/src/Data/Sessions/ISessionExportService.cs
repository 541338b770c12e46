using System;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// Exports a stored session into a session file or another database.
    /// </summary>
    public interface ISessionExportService
    {
        /// <summary>
        /// Exports the session the settings name, reporting progress (0 to 100) as it goes.
        /// </summary>
        void Export(ExportSettings settings, Action<int> progress);

        /// <summary>
        /// Exports the whole session, from a SQLite file (<paramref name="isSqlite"/>: the connection is the file's path)
        /// or a database connection, to a session file named after the identifier in the folder.
        /// </summary>
        void Export(SELNEVO.Core.SessionKey sessionKey, string identifier, bool isSqlite, string connectionString, string targetFolder,
            Action<int> progress);

        /// <summary>
        /// The schema version of the database the connection string names.
        /// </summary>
        string GetDatabaseVersion(string connectionString);
    }
}
