/*
 * Turns session state events from the notifier into SqlRace work once Start has been called, and
 * undoes this in Stop. Started and updated sessions are created through the start handler when no
 * client session wrapper is registered for their key yet, and are otherwise handed to the detail
 * updater. Associations between a main session and an associate session are made directly when
 * both wrappers exist. When one of them is missing, the association is parked in
 * futureSessionAssociations under the missing session's key, and CreateSession picks it up when
 * that session appears. Stop ends every undisposed session, unhooks all handlers and drops the
 * parked associations.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.Core.Pipelining.SyncPipelining;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Session;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.SessionManagement
{
    /// <summary>
    /// This class simply listens to the state events of the <see cref="ISessionStateChangeNotifier"/> and does actions as required.
    /// This keeps the event handling of the notifier mechanism found in the various interceptors out of the SqlRace land.
    /// </summary>
    internal class SqlRaceSessionCoordinator : ISqlRaceSessionCoordinator
    {
        private readonly ISessionStateChangeNotifier sessionStateChangeNotifier;
        private readonly ISessionInfoProvider sessionInfoProvider;
        private readonly ILogger logger;
        private readonly IClientSessionWrapperProvider clientSessionWrapperProvider;
        private readonly ISessionDetailUpdater sessionDetailUpdater;
        private readonly ISqlRaceSessionStartHandler sqlRaceSessionStartHandler;
        private readonly ICoverageCursorUpdater coverageCursorUpdater;
        private readonly IEndSessionSqlRaceWriter endSessionSqlRaceWriter;
        /// <summary>
        /// Receives the WritingSessionStarted and WritingSessionStopped markers that bracket each
        /// session's data.
        /// </summary>
        private readonly SyncPipelineExecutor<IReadOnlyList<IPacketContainer>> sqlRaceProcessingPipeline;
        /// <summary>
        /// Set by Start and cleared by Stop, so a repeated Start or Stop does nothing.
        /// </summary>
        private bool started;


        /// <summary>
        /// The current Session Key.
        /// </summary>
        public SELNEVO.Core.SessionKey CurrentSessionKey
        {
            get
            {
                // Reverse followed by FirstOrDefault picks the last matching wrapper in the order
                // GetAllClientSessions returns them. Only live main "Session" wrappers qualify, so
                // associate sessions, sessions in any other state and null entries are skipped.
                var currentClientSessionWrapper = clientSessionWrapperProvider
                                                  .GetAllClientSessions()
                                                  .Select(x => x.Item2)
                                                  .Reverse()
                                                  .FirstOrDefault(x => x != null && x.SessionType == "Session" &&
                                                                      x.SessionState == PRIDETIX.SqlRace.Domain.SessionState.Live);

                // When no live main session exists, the empty session key is returned rather than
                // null.
                return currentClientSessionWrapper?.SessionKey ??
                       SELNEVO.Core.SessionKey.Empty;
            }
        }

        /// <summary>
        /// The main constructor
        /// </summary>
        /// <param name="sessionStateChangeNotifier"></param>
        /// <param name="clientSessionWrapperProvider"></param>
        /// <param name="logger"></param>
        /// <param name="sessionInfoProvider"></param>
        /// <param name="sessionDetailUpdater"></param>
        /// <param name="sqlRaceSessionStartHandler"></param>
        /// <param name="coverageCursorUpdater"></param>
        /// <param name="endSessionSqlRaceWriter"></param>
        /// <param name="sqlRaceProcessingPipeline"></param>
        public SqlRaceSessionCoordinator(
            ISessionStateChangeNotifier sessionStateChangeNotifier,
            IClientSessionWrapperProvider clientSessionWrapperProvider,
            ILogger logger,
            ISessionInfoProvider sessionInfoProvider,
            ISessionDetailUpdater sessionDetailUpdater,
            ISqlRaceSessionStartHandler sqlRaceSessionStartHandler,
            ICoverageCursorUpdater coverageCursorUpdater, IEndSessionSqlRaceWriter endSessionSqlRaceWriter,
            SyncPipelineExecutor<IReadOnlyList<IPacketContainer>> sqlRaceProcessingPipeline
        )
        {
            this.sessionStateChangeNotifier = sessionStateChangeNotifier;
            this.clientSessionWrapperProvider = clientSessionWrapperProvider;
            this.logger = logger;
            this.sessionInfoProvider = sessionInfoProvider;
            this.sessionDetailUpdater = sessionDetailUpdater;
            this.sqlRaceSessionStartHandler = sqlRaceSessionStartHandler;
            this.coverageCursorUpdater = coverageCursorUpdater;
            this.endSessionSqlRaceWriter = endSessionSqlRaceWriter;
            this.sqlRaceProcessingPipeline = sqlRaceProcessingPipeline;
        }

        /// <summary>
        /// Raised when a main session is started.
        /// </summary>
        public event EventHandler SessionStarted;

        /// <summary>
        /// Raised when a main session is stopped.
        /// </summary>
        public event EventHandler SessionFinished;

        /// <summary>
        /// Keyed by the key of the session that has not been created yet. If the main session is
        /// missing, the entry keeps the main info and a growing list of associates. If the
        /// associate is missing, the entry keeps the main info and one associate info, already
        /// renamed.
        /// </summary>
        private readonly ConcurrentDictionary<string, (RecorderSessionInfo mainSessionInfo, List<RecorderSessionInfo> associateSessions)> futureSessionAssociations = new ConcurrentDictionary<string, (RecorderSessionInfo mainSessionInfo, List<RecorderSessionInfo> associateSessions)>();
        /// <summary>
        /// The association event path and the pending-association pickup in CreateSession both
        /// take this lock.
        /// </summary>
        private readonly object dicLock = new object();

        /// <summary>
        /// Starts this instance
        /// </summary>
        public void Start()
        {
            // Important: Use of the started flag to avoid starting twice - i.e., to ensure we only
            // hook up to the notifier once. If we are sent "start" more than once we will
            // not start, and not hook up to the notifier a 2nd time!
            if (started)
            {
                return;
            }

            // All handlers are attached only here, so no event is acted on before Start.
            sessionStateChangeNotifier.SessionStarted += SessionStateChangeNotifier_SessionStarted;
            sessionStateChangeNotifier.SessionUpdated += SessionStateChangeNotifier_SessionUpdated;
            sessionStateChangeNotifier.SessionAssociationUpdated +=
                SessionStateChangeNotifier_SessionAssociationUpdated;
            sessionStateChangeNotifier.SessionCoverageCursorUpdated +=
                SessionStateChangeNotifier_SessionCoverageCursorUpdated;

            // SessionStopped from the end-session writer drives SessionFinished, the stop marker
            // and the removal of the wrapper.
            endSessionSqlRaceWriter.SessionStopped += SqlRaceSessionWrapper_SessionStopped;
            started = true;
        }


        /// <summary>
        /// Stops this instance
        /// </summary>
        public void Stop()
        {
            if (!started)
            {
                return;
            }

            //If any sessions were still open and DataRecorder is shutting down, close them.
            var allConnectionWrappers = clientSessionWrapperProvider.GetAllClientSessions().Where(x => !x.Item2.IsDisposed);
            // Each wrapper that is not yet disposed is ended. This happens before the handlers are
            // removed, so a SessionStopped raised during EndSession still reaches
            // SqlRaceSessionWrapper_SessionStopped.
            foreach (var session in allConnectionWrappers)
            {
                endSessionSqlRaceWriter.EndSession(session.Item1);
            }


            sessionStateChangeNotifier.SessionStarted -= SessionStateChangeNotifier_SessionStarted;
            sessionStateChangeNotifier.SessionUpdated -= SessionStateChangeNotifier_SessionUpdated;
            sessionStateChangeNotifier.SessionAssociationUpdated -=
                SessionStateChangeNotifier_SessionAssociationUpdated;
            sessionStateChangeNotifier.SessionCoverageCursorUpdated -=
                SessionStateChangeNotifier_SessionCoverageCursorUpdated;

            endSessionSqlRaceWriter.SessionStopped -= SqlRaceSessionWrapper_SessionStopped;

            // Parked associations do not survive a Stop, so a later Start begins with none.
            futureSessionAssociations.Clear();

            started = false;
        }

        private void SessionStateChangeNotifier_SessionAssociationUpdated(object sender,
            RecorderSessionAssociationInfo e)
        {
            // Takes the same lock as the pickup in CreateSession. StartSession registers the
            // wrapper before CreateSession takes this lock. So an association either finds the new
            // wrapper here or is parked before CreateSession looks for parked entries, and it is
            // not lost between the two.
            lock (dicLock)
            {
                AssociateSessionWithChild(e.MainSessionInfo, e.AssociateSessionInfo);
            }
        }

        private void SessionStateChangeNotifier_SessionUpdated(object sender, RecorderSessionInfo e)
        {
            // only update if we know about this session.
            // if we don't, try to write it first, as it indicates that we didn't start off right.
            var session = clientSessionWrapperProvider.TryGetClientSession(e.SessionKey, out var sessionObj) ? sessionObj : null;
            // An update for an unknown key creates the session. Unlike the start path, this is
            // done without the empty-field check.
            if (session == null)
            {
                CreateSession(e);
            }
            else
            {
                sessionDetailUpdater.UpdateSession(e);
            }
        }

        private void SessionStateChangeNotifier_SessionCoverageCursorUpdated(object sender,
            RecorderCoverageCursorInfo e)
        {
            // Forwards only the key and the cursor time; any session lookup is left to the
            // updater.
            coverageCursorUpdater.UpdateCoverageCursor(e.SessionKey, e.CoverageCursorTime);
        }

        private void SqlRaceSessionWrapper_SessionStopped(object sender, string e)
        {
            // A stop for a key with no registered wrapper is ignored, so a second stop for the
            // same key does nothing.
            var sessionWrapper = clientSessionWrapperProvider.TryGetClientSession(e, out var wrapperObject) ? wrapperObject : null;
            if (sessionWrapper == null)
            {
                return;
            }

            // Only main sessions raise SessionFinished; associate sessions stop silently.
            if (sessionWrapper.SessionType == "Session")
            {
                SessionFinished?.Invoke(this, EventArgs.Empty);
            }

            // The stop marker is published first, then the wrapper is removed, and only then is
            // the session marked complete with the notifier.
            sqlRaceProcessingPipeline.Publish(new WritingSessionStopped(e));
            clientSessionWrapperProvider.RemoveClientSession(e);

            sessionStateChangeNotifier.MarkSessionAsComplete(e);
        }

        private void SessionStateChangeNotifier_SessionStarted(object sender, RecorderSessionInfo e)
        {
            // A start for a key that already has a wrapper is a duplicate and is ignored.
            var session = clientSessionWrapperProvider.TryGetClientSession(e.SessionKey, out var sessionObj) ? sessionObj : null;
            if (session != null)
            {
                return;
            }

            // The start is dropped when any of type, identifier, data source or session key is an
            // empty string.
            if (e.Type != string.Empty && e.Identifier != string.Empty && e.DataSource != string.Empty &&
                e.SessionKey != string.Empty)
            {
                CreateSession(e);
            }
        }

        private void CreateSession(RecorderSessionInfo sessionInfo)
        {
            // Creates a new SqlRace session or continues a retained one, and registers the wrapper
            // under the recorder session key. If it throws, the exception propagates to whoever
            // raised the notifier event.
            sqlRaceSessionStartHandler.StartSession(sessionInfo);

            // If no wrapper was registered, nothing else happens: no associations, no
            // WritingSessionStarted and no SessionStarted event.
            var thisClientSession = clientSessionWrapperProvider.TryGetClientSession(sessionInfo.SessionKey, out var tempBuff) && tempBuff != null ? tempBuff : null;
            if (thisClientSession == null)
            {
                return;
            }

            //Correlate future associations with the main session we just created.
            lock (dicLock)
            {
            // A parked entry under this key means an earlier association found this session
            // missing.
            if (futureSessionAssociations.TryGetValue(sessionInfo.SessionKey, out var futureAssociationList))
            {
                // An associate session finds the entry that the associate-missing branch parked
                // under its own key. It is linked only if the main session's wrapper exists by
                // now. The incoming, not yet renamed, info is passed on, and the 4-argument
                // overload derives the new name again.
                if (sessionInfo.Type != "Session")
                {
                    if (clientSessionWrapperProvider.TryGetClientSession(futureAssociationList.mainSessionInfo.SessionKey, out var sessionWrapper))
                        AssociateSessionWithChild(futureAssociationList.mainSessionInfo, sessionInfo, sessionWrapper, thisClientSession);
                }
                else if (sessionInfo.Type == "Session")
                {
                    // A main session finds the associates parked under its key. Those whose
                    // wrappers still do not exist are skipped and are lost when the entry is
                    // removed below.
                    foreach (var associatingSession in futureAssociationList.associateSessions)
                    {
                        if (clientSessionWrapperProvider.TryGetClientSession(associatingSession.SessionKey, out var sessionWrapper))
                            AssociateSessionWithChild(sessionInfo, associatingSession, thisClientSession,
                                sessionWrapper);
                    }
                }

                // The entry is removed whether or not every association succeeded.
                futureSessionAssociations.TryRemove(sessionInfo.SessionKey, out _);
            }
            }


            //Correlation any current Associations (As in currently existing child sessions that want to link with a session)
            foreach (var associateSessionInfo in sessionInfo.AssociateSessionKeys
                         .Select(associateSessionKey =>
                             sessionInfoProvider.GetSessionInfo(sessionInfo.DataSource, associateSessionKey))
                         .Where(associateSessionInfo => associateSessionInfo != null))
            {
                // The lookup result is not checked. A null wrapper makes the overload park the
                // association under the associate's key.
                clientSessionWrapperProvider.TryGetClientSession(associateSessionInfo.SessionKey, out var sessionWrapper);
                AssociateSessionWithChild(sessionInfo, associateSessionInfo, thisClientSession, sessionWrapper);
            }


            // The start marker carries the recorder session key and is published after all
            // associations have been attempted.
            sqlRaceProcessingPipeline.Publish(new WritingSessionStarted(sessionInfo.SessionKey));

            if (sessionInfo.Type == "Session")
            {
                SessionStarted?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Either lookup may leave its wrapper null; the 4-argument overload handles each case.
        /// </summary>
        private void AssociateSessionWithChild(RecorderSessionInfo mainSessionInfo,
            RecorderSessionInfo associateSessionInfo)
        {
            clientSessionWrapperProvider.TryGetClientSession(mainSessionInfo.SessionKey, out var mainSession);
            clientSessionWrapperProvider.TryGetClientSession(associateSessionInfo.SessionKey, out var associateSession);

            AssociateSessionWithChild(mainSessionInfo, associateSessionInfo, mainSession, associateSession);
        }

        private void AssociateSessionWithChild(RecorderSessionInfo mainSessionInfo,
            RecorderSessionInfo associateSessionInfo, Abstractions.Session.IClientSessionWrapper mainSession,
            Abstractions.Session.IClientSessionWrapper associateSession)
        {
            try
            {
                // Without a main wrapper, the association is parked under the main key. It is
                // appended to an existing list or starts a new one, and stores the associate info
                // unrenamed.
                if (mainSession == null)
                {
                    logger.Warning($"Main session {mainSessionInfo.Identifier} has not been created yet. Noting it down for later.");

                    if (futureSessionAssociations.TryGetValue(mainSessionInfo.SessionKey, out var associationList))
                    {
                        associationList.associateSessions.Add(associateSessionInfo);
                    }
                    else
                    {
                        futureSessionAssociations[mainSessionInfo.SessionKey] =
                            (mainSessionInfo, [associateSessionInfo]);
                    }

                    return;
                }

                // "VirtualSession" is shortened to "VIRT"; any other type is kept as it is.
                var sessionType = associateSessionInfo.Type == "VirtualSession"
                    ? "VIRT"
                    : associateSessionInfo.Type;
                // For example, main identifier "Run1", type VirtualSession and version 2 give
                // "Run1.VIRT.002". D3 pads to at least three digits, so version 1234 prints as
                // 1234.
                var newId = $"{mainSession.SessionIdentifier}.{sessionType}.{associateSessionInfo.Version:D3}";

                // The renamed copy is used only when the associate wrapper is missing, so that the
                // later pickup carries the new identifier.
                RecorderSessionInfo renamedAssociateSessionInfo = new RecorderSessionInfo(
                    associateSessionInfo.DataSource,
                    associateSessionInfo.SessionKey, newId, sessionType,
                    associateSessionInfo.Version, associateSessionInfo.Historical,
                    associateSessionInfo.SessionDetails, associateSessionInfo.UtcOffset,
                    associateSessionInfo.AssociateSessionKeys);

                if (associateSession != null)
                {
                    // record the mapping regardless of whether further processing is done, in case the config arrives later.
                    clientSessionWrapperProvider.SetAssociateSessionInfo(associateSessionInfo.SessionKey,
                        mainSessionInfo.SessionKey, sessionType, (int)associateSessionInfo.Version);

                    // A repeated association only logs and returns, leaving the identifier
                    // unchanged.
                    if (mainSession.CheckAssociateSession(associateSession.SessionKey))
                    {
                        logger.Info(
                            $"Associate session {associateSessionInfo.SessionKey} has already been associated with Main Session {mainSessionInfo.SessionKey}.");
                        return;
                    }

                    // The associate is renamed before the link is made, so the main session
                    // records the new identifier.
                    associateSession.UpdateIdentifier(newId);
                    mainSession.AssociateChildSession(associateSession.SessionKey,
                        associateSession.SessionIdentifier, sessionType, (int)associateSessionInfo.Version);

                    logger.Info($"Successfully associated session {newId} to {mainSession.SessionIdentifier}");
                }
                else
                {
                    // Plain assignment replaces any entry already parked under this associate key.
                    futureSessionAssociations[associateSessionInfo.SessionKey] =
                        (mainSessionInfo, [renamedAssociateSessionInfo]);
                    logger.Warning(
                        $"Associate Session {associateSessionInfo.SessionKey} has not been created yet. Noting it down for later.");
                }
            }
            catch (Exception ex)
            {
                // Every failure is logged and swallowed, so a failed association does not
                // propagate into the event handler that triggered it.
                logger.Error($"Unable to associate session {associateSessionInfo.Identifier} to {mainSessionInfo.Identifier} due to {ex}.");
            }
        }
    }
}
