using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;

using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Session;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Configs;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Session;

using PRIDETIX.SqlRace.Domain;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.SessionManagement
{
    /// <summary>
    /// Ends sessions under one lock, finalises retained associate sessions with their main session,
    /// and moves .ssn2 files into the recording folder.
    /// </summary>
    internal class EndSessionSqlRaceWriter : IEndSessionSqlRaceWriter
    {
        private const string DefaultLapName = "Out Lap";
        private const int MaxRenameAttempts = 5;
        private static readonly TimeSpan RenameRetryDelay = TimeSpan.FromSeconds(1);

        private readonly IClientSessionWrapperProvider clientSessionWrapperProvider;
        private readonly IWritingConfigProvider writingConfigProvider;
        private readonly ILogger logger;
        private readonly IFileSystemService fileSystemService;
        private readonly object endSessionLock = new object();
        // For each finalised .ssn2 session key, the recording folder its clientSessionWrapper resolved before
        // being disposed. See ResolveRecordingFolderTemplate.
        private readonly ConcurrentDictionary<string, string> resolvedRecordingFoldersBySessionKey = new ConcurrentDictionary<string, string>();

        public EndSessionSqlRaceWriter(
            IClientSessionWrapperProvider clientSessionWrapperProvider, IWritingConfigProvider writingConfigProvider,
            ILogger logger,
            IFileSystemService fileSystemService)
        {
            this.clientSessionWrapperProvider = clientSessionWrapperProvider;
            this.writingConfigProvider = writingConfigProvider;
            this.logger = logger;
            this.fileSystemService = fileSystemService;
        }

        public event EventHandler<string> SessionStopped;

        // Exposed so component tests can await completion of the post-End fire-and-forget rename task.
        internal Task PendingRenameTask { get; private set; }

        /// <summary>
        /// The lock serialises ends so that retaining, taking retained associates and finalising
        /// never interleave for one pair. Unknown, null or already disposed sessions are ignored.
        /// </summary>
        public void EndSession(string sessionKey)
        {
            lock (this.endSessionLock)
            {
                if (!this.clientSessionWrapperProvider.TryGetClientSession(sessionKey,
                        out var clientSessionWrapper) || clientSessionWrapper == null)
                {
                    return;
                }
                if (clientSessionWrapper.IsDisposed)
                {
                    return;
                }
                // A retained associate stays open, but SessionStopped still fires for it.
                if (this.TryRetainAssociateSession(sessionKey, clientSessionWrapper))
                {
                    this.SessionStopped?.Invoke(this, sessionKey);
                    return;
                }

                // Associates retained for this key are finalised before the main session itself,
                // while the main wrapper is still live for folder resolution.
                foreach (var retainedAssociateSession in this.clientSessionWrapperProvider.TakeRetainedAssociateSessions(sessionKey))
                {
                    this.FinaliseSession(retainedAssociateSession.AssociateSessionKey, retainedAssociateSession.ClientSessionWrapper);
                }
                this.FinaliseSession(sessionKey, clientSessionWrapper);
                this.SessionStopped?.Invoke(this, sessionKey);
            }
        }

        /// <summary>
        /// Tries up to MaxRenameAttempts times, one second apart, because the file may still be
        /// held open after End; with 5 attempts that is at most 4 seconds of waiting. A fresh
        /// non-colliding path is chosen on each attempt.
        /// </summary>
        internal async Task RenameSessionFileAsync(string filePath, string sessionIdentifier, string recordingFolder)
        {
            if (!this.fileSystemService.FileExists(filePath))
            {
                this.logger.Error($"Cannot rename session file: source file '{filePath}' does not exist.");
                return;
            }

            var finalDirectory = this.ResolveRecordingFolder(filePath, recordingFolder);
            var sanitisedIdentifier = this.fileSystemService.SanitiseFileName(sessionIdentifier);
            var fileName = this.fileSystemService.GetFileName(filePath);

            for (var attempt = 1; attempt <= MaxRenameAttempts; attempt++)
            {
                var candidateFilePath = this.fileSystemService.GetNonCollidingFilePath(finalDirectory, sanitisedIdentifier,
                    ".ssn2");
                if (this.fileSystemService.TryMoveFile(filePath, candidateFilePath))
                {
                    this.logger.Info($"Renamed {fileName} to {this.fileSystemService.GetFileName(candidateFilePath)}");
                    return;
                }

                // On the last failure the file is left where it is and only an error is logged.
                if (attempt == MaxRenameAttempts)
                {
                    this.logger.Error($"Failed to rename session file '{filePath}' after {MaxRenameAttempts} attempts");
                    return;
                }

                this.logger.Info($"Rename attempt {attempt}/{MaxRenameAttempts} failed for '{filePath}' (file may still be in use), retrying in {RenameRetryDelay.TotalSeconds}s");
                await Task.Delay(RenameRetryDelay).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// If this session is the associate half of a pairing whose main half is still open, holds it open until the
        /// main half ends, and logs that it was stopped.
        /// </summary>
        private bool TryRetainAssociateSession(string sessionKey, IClientSessionWrapper clientSessionWrapper)
        {
            // Retains only when this key is an associate whose main session is still open and the
            // provider agrees to retain it; otherwise the caller finalises it at once.
            if (!this.clientSessionWrapperProvider.TryGetAssociateSessionInfo(sessionKey, out var associateSessionInfo)
                || !associateSessionInfo.HasValue
                || !this.clientSessionWrapperProvider.TryGetClientSession(associateSessionInfo.Value.MainSessionKey, out var mainClientSessionWrapper)
                || mainClientSessionWrapper == null
                || mainClientSessionWrapper.IsDisposed
                || !this.clientSessionWrapperProvider.TryRetainAssociateSession(sessionKey))
            {
                return false;
            }
            // Buffered data is flushed so it is not held while the session waits on its main
            // session.
            clientSessionWrapper.FlushData();
            this.logger.Info(
                $"Associate session {sessionKey} stopped. Keeping it open until main session {associateSessionInfo.Value.MainSessionKey} ends, in case it continues.");
            return true;
        }

        // Stamps the lap's start time, finalises, disposes and (for .ssn2 sessions) schedules a rename for one session
        // wrapper. Shared by EndSession for the directly-stopped key and for any retained associate wrappers that end
        // along with their main session.
        private void FinaliseSession(string sessionKey, IClientSessionWrapper clientSessionWrapper)
        {
            if (clientSessionWrapper.IsDisposed)
            {
                return;
            }
            // The identifier is updated before End and Dispose, while the wrapper still accepts
            // updates.
            var updatedSessionIdentifier = UpdateSessionIdentifier(clientSessionWrapper);

            var sessionStartLap = clientSessionWrapper.GetLapData(0);
            // An existing lap is moved to the session start; otherwise an out lap starting there
            // is added.
            if (sessionStartLap != null)
            {
                sessionStartLap.StartTime = clientSessionWrapper.StartTime;
                clientSessionWrapper.UpdateLap(sessionStartLap);
            }
            else
            {
                sessionStartLap = new Lap(clientSessionWrapper.StartTime, 1, 3, DefaultLapName, false);
                clientSessionWrapper.AddLapData(sessionStartLap);
            }

            // Flush must precede EndData so buffered samples are written before the session is
            // ended.
            clientSessionWrapper.FlushData();
            clientSessionWrapper.EndData();

            // The recording folder is resolved before the wrapper is disposed. For an associate session the main
            // session's wrapper is preferred if it is still reachable; otherwise the folder the main session resolved
            // before it was disposed, or failing that the associate session's own resolution.
            string recordingFolder = null;
            // Only .ssn2 sessions with a file path are renamed; the folder template needs the live
            // wrapper, so this happens before Dispose.
            if (clientSessionWrapper.SessionFormat == SessionFormat.SSN2 && !string.IsNullOrWhiteSpace(clientSessionWrapper.SessionFilePath))
            {
                recordingFolder = this.ResolveRecordingFolderTemplate(sessionKey, clientSessionWrapper, this.writingConfigProvider.GetWritingConfig().RecordingFolder);
            }
            clientSessionWrapper.Dispose();

            // Scheduled last (after Set*/Flush/End/Dispose have all returned) so this fire-and-forget
            // task can never race an in-flight write to the same session.
            if (recordingFolder != null)
            {
                // The lambda reads SessionFilePath from the disposed wrapper. PendingRenameTask
                // holds only the latest rename when several sessions finalise together.
                this.PendingRenameTask = Task.Run(() => this.RenameSessionFileAsync(clientSessionWrapper.SessionFilePath, updatedSessionIdentifier, recordingFolder));
            }
            this.logger.Info("Session Closed");
        }

        // For a paired associate session, resolves the recording folder against the main session's still-live
        // wrapper, or else returns the folder cached when the main session ended. Otherwise resolves it against the
        // session's own wrapper and caches the result under its session key.
        private string ResolveRecordingFolderTemplate(string sessionKey, IClientSessionWrapper clientSessionWrapper, string recordingFolderTemplate)
        {
            // Associate sessions take the main session's folder so both files land together.
            if (this.clientSessionWrapperProvider.TryGetAssociateSessionInfo(sessionKey, out var associateSessionInfo)
                && associateSessionInfo.HasValue)
            {
                var mainSessionKey = associateSessionInfo.Value.MainSessionKey;
                if (this.clientSessionWrapperProvider.TryGetClientSession(mainSessionKey, out var mainClientSessionWrapper)
                    && mainClientSessionWrapper != null
                    && !mainClientSessionWrapper.IsDisposed)
                {
                    return mainClientSessionWrapper.ResolveString(recordingFolderTemplate);
                }

                // Only a main session's own resolution is cached, keyed by its session key, so a
                // later associate can reuse it.
                if (this.resolvedRecordingFoldersBySessionKey.TryGetValue(mainSessionKey, out var resolvedMainRecordingFolder))
                {
                    return resolvedMainRecordingFolder;
                }

                this.logger.Info(
                    $"Main session {mainSessionKey} for associate session {sessionKey} has already ended with no cached recording folder; resolving against the associate session's own parameters instead.");
            }

            var ownRecordingFolder = clientSessionWrapper.ResolveString(recordingFolderTemplate);
            // Cache entries are never removed in this class.
            this.resolvedRecordingFoldersBySessionKey[sessionKey] = ownRecordingFolder;
            return ownRecordingFolder;
        }

        // Returns the directory to write the session file into. Falls back to the session file's existing directory
        // if the recording folder cannot be created, so a bad recording-folder setting doesn't abandon the
        // already-finalised file altogether.
        private string ResolveRecordingFolder(string filePath, string recordingFolder)
        {
            // If creating the folder fails, the file stays in its current directory, or an empty
            // path if that is null.
            var originalDirectory = this.fileSystemService.GetDirectoryName(filePath);
            try
            {
                this.fileSystemService.CreateDirectoryIfNotExists(recordingFolder);
                return recordingFolder;
            }
            catch (Exception ex)
            {
                this.logger.Error($"Failed to create recording folder '{recordingFolder}', leaving '{filePath}' in place: {ex.Message}");
                return originalDirectory ?? string.Empty;
            }
        }

        /// <summary>
        /// Replaces every "%O" with the first "Unit Data Source" detail value, for example "Run %O"
        /// with value "U7" gives "Run U7". Without details, without "%O" or without that detail,
        /// the identifier is returned unchanged.
        /// </summary>
        private static string UpdateSessionIdentifier(IClientSessionWrapper clientSessionWrapper)
        {
            var sessionIdentifier = clientSessionWrapper.SessionIdentifier;
            var sessionDetails = clientSessionWrapper.GetSessionDetails();
            if (sessionDetails == null || (!sessionIdentifier.Contains("%O",
                                              StringComparison.InvariantCulture) ||
                                           sessionDetails.All(x => x.Name != "Unit Data Source")))
            {
                return sessionIdentifier;
            }
            var updatedSessionIdentifier = sessionIdentifier.Replace("%O",
                (string)sessionDetails.First(x => x.Name == "Unit Data Source").Value);
            clientSessionWrapper.UpdateIdentifier(updatedSessionIdentifier);

            return updatedSessionIdentifier;
        }
    }
}
