/*
 * Exports one session from an ssn2 file into a new file in an output directory, named after the
 * session's identifier. Export checks the input path and builds a connection string.
 * ExportWithConnection then resolves the session, validates the output name and directory, and
 * deletes older output files. It has Splitter write into a .ssn2-partial file, waits until that
 * file is readable, and renames it to .ssn2. If the wait times out, ExportWithConnection returns
 * null and Export raises an IOException.
 */
using System;
using System.IO;
using System.Diagnostics;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Common.Adapters;

namespace RENVINIX.SqlRace.Ssn2Splitter
{
    public class Ssn2SessionExporter : PRIDETIX.SqlRace.Domain.Interfaces.ISs2SessionExporter
    {
        // 60 seconds
        private const int MaxCompletionWaitMs = 60000;
        // This will be used to signal that the process is not complete if the app crashes or is terminated
        private const string Ssn2InProgressExtension = ".ssn2-partial";

        // this extension is matched with SQLite extensions
        // when we create multiple files, any of these files also get deleted
        private const string ShmExtension = ".ssn2-shm";
        /// <summary>
        /// The SQLite side files share the output base name, so they are removed together with an
        /// old export.
        /// </summary>
        private const string WalExtension = ".ssn2-wal";
        private const string Ssn2Extension = ".ssn2";

        /// <summary>
        /// Runs the export with a callback that ignores every progress value.
        /// </summary>
        public void Export(string sessionGuid, string ssn2InputPath, string ssn2OutputDirectory) {
            Export(sessionGuid, ssn2InputPath, ssn2OutputDirectory, (int i) => { });
        }

        public void Export(string sessionGuid, string ssn2InputPath, string ssn2OutputDirectory, Action<int> progressCallback)
        {
            Stopwatch stopWatch = System.Diagnostics.Stopwatch.StartNew();

            // Only an empty or all-whitespace path is rejected here; a null path throws
            // NullReferenceException from Trim.
            if (ssn2InputPath.Trim() == "")
            {
                throw new ArgumentException(ssn2InputPath);
            }

            string outputConnectionString;

            string inputConnectionString = DbUtils.CreateSQLiteConnectionString(ssn2InputPath);
            // The output connection string is returned but not used here; a null return (rename
            // timeout) raises.
            outputConnectionString = ExportWithConnection(sessionGuid, inputConnectionString, ssn2OutputDirectory, progressCallback);
            if (outputConnectionString == null)
            {
                throw new IOException("ERROR: Exported file for session " + sessionGuid + " did not become readable in time");
            }

            stopWatch.Stop();
            Log.Info($"Time taken to export the session: {stopWatch.Elapsed}");
        }

        /// <summary>
        /// Returns the connection string of the final .ssn2 file, or null when the partial file
        /// does not become readable within 60 seconds. Any failure before the wait is logged and
        /// rethrown.
        /// </summary>
        internal string ExportWithConnection(string sessionGuid, string inputSsn2ConnectionString, string outputSsn2Directory, Action<int> progressCallback)
        {
            string outputSsn2Path = null;
            string outputInProgressPath = null;
            string outputConnectionString = null;
            if (inputSsn2ConnectionString.Trim() == "")
            {
                throw new ArgumentException(inputSsn2ConnectionString);
            }
            try {

                // The path mapper is resolved through the service locator, so one must be
                // registered before export.
                Splitter splitter = new Splitter(ServiceLocator.GetInstance<PRIDETIX.SqlRace.Domain.Database.ISqliteRootPathMapper>(), progressCallback);
                Int64 sessionId;
                string sessionIdentifier="";
                sessionId = splitter.GetSessionId(inputSsn2ConnectionString, sessionGuid, out sessionIdentifier);

                // Spaces become underscores, so the identifier "Run 12 A" gives the base name
                // "Run_12_A".
                string outputFileName = sessionIdentifier.Replace(" ", "_");

                // -1 is GetSessionId's result for a GUID that matches no Session row.
                if (sessionId == -1)
                {
                    string message = "ERROR: Session " + sessionGuid + " could not be found in " + inputSsn2ConnectionString;
                    Log.Error(message);
                    throw new ArgumentException(message);
                }

                if (!Directory.Exists(outputSsn2Directory)) {
                    string message = "ERROR: Output directory for ssn2 file " + outputSsn2Directory + " could not be found";
                    Log.Error(message);
                    throw new ArgumentException(message);
                }

                if (outputSsn2Directory == "")
                {
                    throw new ArgumentException(outputSsn2Directory);
                }

                // Rejects identifiers with any directory separator or any other path part, so the
                // output cannot land outside the chosen directory; for example, "a/b" is refused.
                if (outputFileName.IndexOfAny(new[] { '\\', '/', Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }) >= 0
                    || Path.GetFileName(outputFileName) != outputFileName)
                {
                    string message = "ERROR: Session identifier " + sessionIdentifier + " cannot be used as a file name";
                    Log.Error(message);
                    throw new ArgumentException(message);
                }

                // compute paths for wal and shm files
                var combinedPath = Path.Combine(outputSsn2Directory, outputFileName);
                var shmFile = combinedPath + ShmExtension;
                var walFile = combinedPath + WalExtension;

                outputInProgressPath = combinedPath + Ssn2InProgressExtension;

                outputSsn2Path = combinedPath + Ssn2Extension;

                Log.Info("Session ID, Identifier: {0}, {1}", sessionId, sessionIdentifier);

                // Cleanup runs only if a partial or final file already exists; in that case the
                // -shm and -wal files with the same base name are removed too.
                if (File.Exists(outputInProgressPath) || File.Exists(outputSsn2Path))
                {
                    // delete previous file that begins with this name
                    string[] filesToDelete = new string[] {
                        outputInProgressPath,
                        outputSsn2Path,
                        // will be deleted if they exist
                        shmFile,
                        walFile
                    };

                    foreach( var fileToDelete in filesToDelete ) {
                        if (File.Exists(fileToDelete))
                        {
                            // propagate exception that we can't delete the output file to the caller
                            File.Delete(fileToDelete);
                            // A failed delete has already thrown above, so this logs only files
                            // actually removed.
                            Log.Warn("Deleted {0}", fileToDelete);
                        }
                    }
                }

                Log.Info("Exporting session {2} from {0} ----->  {1}", inputSsn2ConnectionString, outputSsn2Path, sessionGuid);

                // 0 - 5%
                progressCallback(2);

                // Built for the final .ssn2 path, while Split writes to the partial path that is
                // renamed at the end.
                outputConnectionString = DbUtils.CreateSQLiteConnectionString(outputSsn2Path);

                // Splitter continues from here, with 20 after its schema scan.
                progressCallback(5);

                // do the hard work
                splitter.Split(sessionId, sessionGuid, inputSsn2ConnectionString, outputInProgressPath);

            }
            catch (Exception e)
            {
                Log.Error(e, "Failed to create: '" + outputSsn2Path + "'");
                throw;
            }
            // copy completed
            // on NFS, with buffering in small chunks, we may report completion a bit before it's actually available for reading
            // so we need to wait a bit before its readable
            if (!new FileAdapter().WaitUntilFileIsReadable(outputInProgressPath, MaxCompletionWaitMs)) {
                // Reached only after Split returned without throwing; the partial file is left in
                // place and the caller gets null.
                Log.Error("Failed to rename: '" + outputSsn2Path + "'");
                return null;
            }

            // File.Move throws if the destination exists; the earlier cleanup removes an old .ssn2
            // with the same name.
            File.Move(outputInProgressPath, outputSsn2Path);
            Log.Info("Session {0} exported to {1}", sessionGuid, outputSsn2Path);

            return outputConnectionString;
        }
    }
}
