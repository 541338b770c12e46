using System;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Adapters;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Database
{
    /// <summary>
    /// Maps a session to its Filestreams subfolder beside the SQLite database file.
    /// </summary>
    internal class SqliteRootPathMapper : ISqliteRootPathMapper
    {
        private const string FilestreamsFolder = "Filestreams";
        private readonly IDirectoryAdapter directoryAdapter;
        private readonly IPathAdapter pathAdapter;

        public SqliteRootPathMapper(IPathAdapter pathAdapter, IDirectoryAdapter directoryAdapter)
        {
            this.pathAdapter = pathAdapter;
            this.directoryAdapter = directoryAdapter;
        }

        /// <summary>
        /// Creates both the Filestreams folder and the session folder when missing; repeat calls
        /// leave existing folders in place.
        /// </summary>
        public void CreatePathForSessionId(SessionKey sessionKey, string sqlitDbFullPath)
        {
            string folder = pathAdapter.GetDirectoryName(sqlitDbFullPath);
            string filestreamsFolder = pathAdapter.Combine(folder, FilestreamsFolder);

            if (!directoryAdapter.Exists(filestreamsFolder))
            {
                directoryAdapter.CreateDirectory(filestreamsFolder);
            }

            // Example: database "D:\Rec\a.db" and key K give "D:\Rec\Filestreams\K".
            string sessionFullPath = pathAdapter.Combine(filestreamsFolder, sessionKey.ToString());

            if (!directoryAdapter.Exists(sessionFullPath))
            {
                directoryAdapter.CreateDirectory(sessionFullPath);
            }
        }

        /// <summary>
        /// Returns the SQLite folder for a Session's Filestream data
        /// </summary>
        /// <remarks>
        /// As sqlite databases are self-contained, the location of filestreams is not explicitly defined.
        /// The SQLite Log and SQLite Index databases are copied to the Logs, and Indexes folders respectively on Session Close,
        /// and the Filestreams are generated within Logs\Filestreams, and Indexes\Filestreams respectively.
        /// However, the incoming Session's Filestreams are generated within the Recorder's
        /// Database folder\Filestreams folder, while awaiting copying into their new locations.
        /// </remarks>
        /// <param name="sqlitDbFullPath">The path of the SQLite database within Logs or Indexes folder, or
        /// location of the database in Recorder's Database folder</param>
        public string GetPathForSessionId(SessionKey sessionKey, string sqlitDbFullPath)
        {
            string folder = pathAdapter.GetDirectoryName(sqlitDbFullPath);
            string filestreamsFolder = pathAdapter.Combine(folder, FilestreamsFolder);

            return pathAdapter.Combine(filestreamsFolder, sessionKey.ToString());
        }

        /// <summary>
        /// Returns false when the folder is missing or deletion fails, true only after a recursive
        /// delete succeeds.
        /// </summary>
        public bool RemoveSessionFolder(SessionKey sessionKey, string sqliteDbFullPath)
        {
            string folder = GetPathForSessionId(sessionKey, sqliteDbFullPath);

            if (string.IsNullOrEmpty(folder))
            {
                Log.Warn("SqliteRootPathMapper: Cannot delete session [{0}] folder as it does not exist within the paths setup.");
                return false;
            }

            if (!directoryAdapter.Exists(folder))
            {
                return false;
            }
            try
            {
                // Recursive delete removes every file under the session folder.
                directoryAdapter.Delete(folder, true);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "SqliteRootPathMapper: Cannot delete session [{0}] folder.");
                return false;
            }

            return true;
        }
    }
}
