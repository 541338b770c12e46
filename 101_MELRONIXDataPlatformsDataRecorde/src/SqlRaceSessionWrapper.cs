using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Mappers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Session;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Configs;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Writers;
using SELNEVO.Core;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace
{
    /// <summary>
    /// One stored session fed by one stream session: Start hands the packet handler to the reader's
    /// feeder; when the committer closes the session, the feeder is stopped and SessionStopped
    /// carries the stream's session key.
    /// </summary>
    internal class SqlRaceSessionWrapper : ISqlRaceSessionWrapper
    {
        private readonly Core.Abstractions.IPacketContainerHandler packetContainerHandler;
        private readonly IDataFeeder dataFeeder;
        private readonly ILogger logger;
        private readonly WritingConfig writingConfig;
        private readonly ISqlRaceDataCommitterBuffer dataCommitter;
        private readonly ITimestampMapper timestampMapper;
        private readonly RecorderSessionInfo sessionInfo;

        public SqlRaceSessionWrapper(IClientSessionWrapper clientSessionWrapper,
            Core.Abstractions.IPacketContainerHandler packetContainerHandler, IDataFeeder dataFeeder, ILogger logger,
            WritingConfig writingConfig, ISqlRaceDataCommitterBuffer dataCommitter, ITimestampMapper timestampMapper,
            RecorderSessionInfo sessionInfo)
        {
            ClientSessionWrapper = clientSessionWrapper;
            this.packetContainerHandler = packetContainerHandler;
            this.dataFeeder = dataFeeder;
            this.logger = logger;
            this.writingConfig = writingConfig;
            this.dataCommitter = dataCommitter;
            this.timestampMapper = timestampMapper;
            this.sessionInfo = sessionInfo;
        }

        public event EventHandler<string> SessionStopped;

        public bool SessionEnded { get; private set; }

        public IClientSessionWrapper ClientSessionWrapper { get; }

        public void Start()
        {
            // Subscribes before the feeder starts, so a stop raised as soon as packets flow is not
            // missed.
            dataCommitter.SessionStopped += DataCommitter_SessionStopped;
            dataFeeder.Start(sessionInfo.DataSource, sessionInfo.SessionKey, packetContainerHandler);
        }

        /// <summary>
        /// Stops through the committer; the wrapper's own end handling runs only when the committer
        /// raises SessionStopped.
        /// </summary>
        public void ForceStop()
        {
            logger.Info($"Stopping session {sessionInfo.SessionKey}.");
            dataCommitter.ForceStop();
        }

        /// <summary>
        /// Calls after the session has ended change nothing.
        /// </summary>
        public void Update(RecorderSessionInfo newSessionInfo)
        {
            if (SessionEnded)
            {
                return;
            }

            // A main session named after its stream follows the stream's new name; other sessions'
            // names are made from the configured text, type and version.
            if (writingConfig.UseStreamApiSessionIdentifier && newSessionInfo.Type == "Session" &&
                !string.IsNullOrEmpty(newSessionInfo.Identifier) && newSessionInfo.Identifier != ClientSessionWrapper.SessionIdentifier)
            {
                ClientSessionWrapper.UpdateIdentifier(newSessionInfo.Identifier);
            }

            // When enabled, details are rewritten on every update, whether or not they changed.
            if (writingConfig.UseStreamApiSessionDetails)
            {
                SessionDetailWriter.UpdateSessionDetails(ClientSessionWrapper, newSessionInfo);
            }
        }

        public void UpdateAssociates(string associateIdentifier, int associateVersion, string associateGroup, SessionKey childSessionKey)
        {
            ClientSessionWrapper.AssociateChildSession(childSessionKey, associateIdentifier, associateGroup, associateVersion);
        }

        public void UpdateCoverageCursor(RecorderCoverageCursorInfo recorderCoverageCursorInfo)
        {
            // Coverage updates after the end or after disposal are dropped.
            if (SessionEnded || ClientSessionWrapper.IsDisposed)
            {
                return;
            }

            ClientSessionWrapper.SetCoverageCursor(timestampMapper.ToSqlRaceTime(recorderCoverageCursorInfo.CoverageCursorTime));
        }

        private void DataCommitter_SessionStopped(object sender, string streamSessionKey)
        {
            // Unsubscribing first makes this handler run at most once per wrapper.
            dataCommitter.SessionStopped -= DataCommitter_SessionStopped;
            // Set before the feeder stops and listeners are told, so Update and
            // UpdateCoverageCursor ignore calls arriving meanwhile.
            SessionEnded = true;
            // The key is the stream's session key as passed by the committer, not the stored
            // session's key.
            dataFeeder.Stop(streamSessionKey);
            SessionStopped?.Invoke(this, streamSessionKey);
        }
    }
}
