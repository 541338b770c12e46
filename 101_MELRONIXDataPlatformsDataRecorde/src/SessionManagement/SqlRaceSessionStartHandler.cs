/*
 * Creates the SqlRace client session for a recorder session, or lets an associate session continue
 * a retained wrapper with the same session type and version. A new session gets an identifier
 * chosen from the writing config, a connection string and file path derived from that identifier,
 * and a freshly generated SqlRace key. Details come from either the stream or the config. On both
 * paths the wrapper is registered under the recorder session key with both the wrapper provider
 * and the session config provider, and SessionStarted then reports the SqlRace key.
 */
using System;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Session;
using PRIDETIX.SqlRace.Common.Extensions;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.SessionManagement
{
    /// <summary>
    /// This class is responsible for Creating a SQLRace session. There is an event triggered when a session is started.
    /// </summary>
    internal class SqlRaceSessionStartHandler : ISqlRaceSessionStartHandler
    {
        private readonly ISqlRaceSessionConfigProvider sqlRaceSessionConfigProvider;
        private readonly IWritingConfigProvider writingConfigProvider;
        private readonly IClientSessionWrapperProvider clientSessionWrapperProvider;
        private readonly ISessionManagerProvider sessionManagerProvider;
        private readonly ILogger logger;
        private readonly IConnectionStringAndFilePathGenerator connectionStringAndFilePathGenerator;

        public SqlRaceSessionStartHandler(IClientSessionWrapperProvider clientSessionWrapperProvider, ILogger logger,
            IWritingConfigProvider writingConfigProvider,
            ISqlRaceSessionConfigProvider sqlRaceSessionConfigProvider, ISessionManagerProvider sessionManagerProvider,
            IConnectionStringAndFilePathGenerator connectionStringAndFilePathGenerator)
        {
            this.writingConfigProvider = writingConfigProvider;
            this.sqlRaceSessionConfigProvider = sqlRaceSessionConfigProvider;
            this.sessionManagerProvider = sessionManagerProvider;
            this.connectionStringAndFilePathGenerator = connectionStringAndFilePathGenerator;
            this.clientSessionWrapperProvider = clientSessionWrapperProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Raised when a session is started
        /// </summary>
        public event EventHandler<string> SessionStarted;

        /// <summary>
        /// This method starts the session with the values provided in the config. It throws an exception if SQLRace returns a null session.
        /// </summary>
        public void StartSession(RecorderSessionInfo sessionStartDto)
        {
            // When a retained associate session is continued, no new SqlRace session is created.
            if (TryContinueRetainedAssociateSession(sessionStartDto))
            {
                return;
            }

            var config = writingConfigProvider.GetWritingConfig();
            var sessionManager = sessionManagerProvider.Provide();

            string identifier;
            // The stream identifier takes priority when enabled. Otherwise main sessions use the
            // configured text, and associate sessions extend it with their type and version.
            if (config.UseStreamApiSessionIdentifier)
            {
                // A stream identifier that is null or empty becomes "Untitled".
                identifier = string.IsNullOrEmpty(sessionStartDto.Identifier) ? "Untitled" : sessionStartDto.Identifier;
            }
            else if (sessionStartDto.Type == "Session")
            {
                identifier = config.SessionIdentifierText;
            }
            else
            {
                var sessionType = GetSessionType(sessionStartDto.Type);
                // For example, SessionIdentifierText "Test", type "Lap" and version 7 give
                // "Test.Lap.007"; a VirtualSession gives "Test.VIRT.007".
                identifier = $"{config.SessionIdentifierText}.{sessionType}.{sessionStartDto.Version:D3}";
            }

            // The connection string and the file path both come from the identifier chosen above.
            var connectionStringAndFilePath = connectionStringAndFilePathGenerator.GenerateConnectionStringAndFilePath(identifier);

            // The SqlRace key is new and separate from the recorder key. The wrapper is stored
            // under the recorder key, while the event carries this new key.
            var sessionKey = SELNEVO.Core.SessionKey.NewKey();

            // Local time, not UTC, is passed as the session start.
            var now = DateTime.Now;

            var clientSession = sessionManager.CreateSessionGeneratingTeamId(connectionStringAndFilePath.ConnectionString, sessionKey, identifier, now, sessionStartDto.Type);

            if (clientSession == null)
            {
                // Throws before anything is registered, so no wrapper exists for this recorder key
                // afterwards.
                throw new InvalidOperationException("SqlRace returned a null session!");
            }

            // The recorder's UTC offset is converted to nanoseconds for the wrapper.
            var clientSessionWrapper = new ClientSessionWrapper(clientSession, sessionStartDto.UtcOffset.ToNanoseconds(),
                sessionStartDto.Type, config.SessionFormat, connectionStringAndFilePath.FilePath);

            //From file overrides go next
            var filePathProperties = config.UseStreamApiSessionDetails ? sessionStartDto.SessionDetails : config.SessionDetails;
            // The details come either from the stream or from the config, depending on
            // UseStreamApiSessionDetails, and are applied one by one.
            foreach (var filePathProperty in filePathProperties)
            {
                clientSessionWrapper.UpdateSessionDetail(filePathProperty.Key, filePathProperty.Value);
            }

            // The wrapper is registered with the wrapper provider first, then with the session
            // config provider.
            clientSessionWrapperProvider.SetClientSession(sessionStartDto.SessionKey, clientSessionWrapper);
            sqlRaceSessionConfigProvider.AddSessionConfig(sessionStartDto.SessionKey, clientSessionWrapper);

            logger.Info($"Session Started");
            // Reports the SqlRace key string, not the recorder session key.
            SessionStarted?.Invoke(this, sessionKey.ToString());
        }

        /// <summary>
        /// If a retained associate session with the same session type and version is available,
        /// continue that session instead of creating a new one. A main "Session" never matches.
        /// </summary>
        private bool TryContinueRetainedAssociateSession(RecorderSessionInfo sessionStartDto)
        {
            // Main sessions always start fresh.
            if (sessionStartDto.Type == "Session")
            {
                return false;
            }

            var sessionType = GetSessionType(sessionStartDto.Type);

            // A false result and a null entry both lead to a new session.
            if (!clientSessionWrapperProvider.TryTakeRetainedAssociateSession(sessionType,
                    (int)sessionStartDto.Version, out var retained) || retained == null)
            {
                return false;
            }

            // A disposed retained wrapper cannot continue, so a fresh session is created instead.
            if (retained.ClientSessionWrapper.IsDisposed)
            {
                return false;
            }

            // The new recorder key now points at the existing wrapper, so this associate's data
            // goes into the same SqlRace session.
            clientSessionWrapperProvider.SetClientSession(sessionStartDto.SessionKey, retained.ClientSessionWrapper);
            // The main key, type and version are copied from the retained entry, so the link to
            // the main session is kept.
            clientSessionWrapperProvider.SetAssociateSessionInfo(sessionStartDto.SessionKey,
                retained.MainSessionKey, retained.SessionType, retained.Version);

            sqlRaceSessionConfigProvider.AddSessionConfig(sessionStartDto.SessionKey, retained.ClientSessionWrapper);

            logger.Info($"Associate session {sessionStartDto.SessionKey} continues {retained.AssociateSessionKey} ({sessionType} v{retained.Version}); merging into the existing session.");
            // The event carries the retained wrapper's existing SqlRace key.
            SessionStarted?.Invoke(this, retained.ClientSessionWrapper.SessionKey.ToString());
            return true;
        }

        /// <summary>
        /// Uses the same "VirtualSession" to "VIRT" mapping as the coordinator, so that identifiers
        /// and retained-session matches agree.
        /// </summary>
        private static string GetSessionType(string incomingSessionType) => incomingSessionType == "VirtualSession" ? "VIRT" : incomingSessionType;
    }
}
