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
        /// The schema version of the database the connection string names.
        /// </summary>
        string GetDatabaseVersion(string connectionString);
    }
}
