using System;
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// <see cref="ISessionExportService"/> through SQL Race's session export: into the settings' file, or, when a
    /// database is named, exported in memory and imported there under the same key.
    /// </summary>
    public sealed class SessionExportService : ISessionExportService
    {
        public void Export(ExportSettings settings, Action<int> progress)
        {
            // SQL Race is initialised on every call, before the session manager that both exports
            // and imports is created.
            Core.Initialize();
            var manager = SessionManager.CreateSessionManager();
            var toDatabase = !string.IsNullOrEmpty(settings.ConnectionStringTo);
            // With a target database no file path is passed, so the export goes only to the
            // returned stream, which the import then reads; the stream is disposed after the
            // import in either case.
            using (var stream = manager.ExportSessionWithCustomTime(settings.ConnectionStringFrom, settings.SessionKey, toDatabase ? null : settings.FilePath,
                       settings.ParametersToExport, settings.LapsToExport, settings.CustomStartTime, settings.CustomEndTime, settings.ExportEvents,
                       settings.ExportErrors, settings.ExportMarkers, settings.ExportSessionConstants, settings.ConsortiumId, settings.SessionIdentifier, progress))
            {
                if (toDatabase)
                {
                    // The session is imported under the source's key, so in the target it keeps
                    // the key it had.
                    manager.ImportSession(settings.ConnectionStringTo, stream, settings.SessionKey);
                }
            }
        }

        /// <summary>
        /// The whole session (events, errors, markers, constants) to &lt;folder&gt;/&lt;identifier&gt;.ssn2.
        /// </summary>
        public void Export(SessionKey sessionKey, string identifier, bool isSqlite, string connectionString, string targetFolder, Action<int> progress)
        {
            // A SQLite source arrives as a file, which is turned into a connection string; any
            // other connection string is used as it is. ConnectionStringTo is left unset, so this
            // overload always writes the file.
            Export(new ExportSettings
            {
                ConnectionStringFrom = isSqlite ? SqlRaceConnections.ForFile(connectionString) : connectionString,
                SessionKey = sessionKey,
                FilePath = Path.Combine(targetFolder, identifier + ".ssn2"),
                ExportEvents = true,
                ExportErrors = true,
                ExportMarkers = true,
                ExportSessionConstants = true,
                SessionIdentifier = identifier
            }, progress);
        }

        public string GetDatabaseVersion(string connectionString)
        {
            return DatabaseConnectionManager.GetDatabaseVersion(connectionString);
        }
    }
}
