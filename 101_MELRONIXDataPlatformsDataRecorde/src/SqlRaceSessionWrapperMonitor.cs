/*
 * Keeps one SQL Race session wrapper per recorder session key, creates and drives these wrappers
 * from the session state change notifier's events, and links main sessions to their associate
 * sessions. Start subscribes to the notifier, and Stop force-stops every wrapper that has not
 * ended and then unsubscribes. A start event with incomplete info only marks the key as pending,
 * and a later update for that key creates the wrapper. An association whose main or associate
 * wrapper does not exist yet is parked in futureSessionAssociations and replayed when the missing
 * session is created. Every event handler and CurrentSessionKey take dicLock, which guards the
 * repository sequences and both dictionaries.
 */
using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Session;
using SELNEVO.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace
{
    class SqlRaceSessionWrapperMonitor : ISqlRaceSessionWrapperMonitor
    {
        private readonly ISessionStateChangeNotifier sessionStateChangeNotifier;
        /// <summary>
        /// Holds the live wrappers by session key; a wrapper is added in CreateSession and removed
        /// when it raises SessionStopped.
        /// </summary>
        private readonly IInMemoryRepository<string, ISqlRaceSessionWrapper> sqlSessionRepository;
        private readonly ISqlRaceSessionWrapperFactory sqlRaceSessionWrapperFactory;
        private readonly ISessionInfoProvider sessionInfoProvider;
        private readonly ILogger logger;
        //Dicitonary <SessionKey,SessionCreated>
        private readonly Dictionary<string,bool> sessionCreatedDictionary = new Dictionary<string, bool>();
        //Denote future session association while the main session hasn't started.
        private readonly Dictionary<string, (RecorderSessionInfo MainSessionInfo, List<RecorderSessionInfo> associateSessions)> futureSessionAssociations = new Dictionary<string, (RecorderSessionInfo MainSessionInfo, List<RecorderSessionInfo> associateSessions)>();
        /// <summary>
        /// Not guarded by dicLock; it only keeps Start and Stop from subscribing or unsubscribing
        /// twice.
        /// </summary>
        private bool started;
        /// <summary>
        /// C# lock is reentrant on one thread, so a handler that runs synchronously inside a locked
        /// section on the same thread does not deadlock.
        /// </summary>
        private readonly object dicLock = new object();

        public SqlRaceSessionWrapperMonitor(ISessionStateChangeNotifier sessionStateChangeNotifier, IInMemoryRepository<string, ISqlRaceSessionWrapper> sqlSessionRepository, ISqlRaceSessionWrapperFactory sqlRaceSessionWrapperFactory, ILogger logger, ISessionInfoProvider sessionInfoProvider)
        {
            this.sessionStateChangeNotifier = sessionStateChangeNotifier;
            this.sqlSessionRepository = sqlSessionRepository;
            this.sqlRaceSessionWrapperFactory = sqlRaceSessionWrapperFactory;
            this.logger = logger;
            this.sessionInfoProvider = sessionInfoProvider;
        }

        public event EventHandler? SessionStarted;
        public event EventHandler? SessionFinished;

        public SessionKey CurrentSessionKey
        {
            get
            {
                lock (dicLock)
                {
                    // Walks the repository's wrappers from the end of the sequence GetAll returns
                    // and takes the first one that has a client session of type "Session" in the
                    // Live state. If none qualifies, SessionKey.Empty is returned.
                    var lastSession = sqlSessionRepository.GetAll(null)
                            .Reverse()
                            .FirstOrDefault(x =>
                            {
                                var client = x.ClientSessionWrapper;
                                return client != null && client.SessionType == "Session" && client.SessionState == PRIDETIX.SqlRace.Domain.SessionState.Live;
                            });

                    return lastSession != null ? lastSession.ClientSessionWrapper.SessionKey : SessionKey.Empty;
                }
            }
        }

        public void Start()
        {
            // Calling Start again while started returns early, so each handler is attached at most
            // once.
            if (started)
            {
                return;
            }
            sessionStateChangeNotifier.SessionStarted += SessionStateChangeNotifier_SessionStarted;
            sessionStateChangeNotifier.SessionUpdated += SessionStateChangeNotifier_SessionUpdated;
            sessionStateChangeNotifier.SessionAssociationUpdated += SessionStateChangeNotifier_SessionAssociationUpdated;
            sessionStateChangeNotifier.SessionCoverageCursorUpdated += SessionStateChangeNotifier_SessionCoverageCursorUpdated;
            started = true;
        }

        public void Stop()
        {
            if (!started)
            {
                return;
            }
            lock (dicLock)
            {
                // Only wrappers whose SessionEnded is false are force-stopped. This runs while the
                // handlers are still attached, and they are detached afterwards.
                var sessions = sqlSessionRepository.GetAll(x => !x.SessionEnded);
                foreach (var session in sessions)
                {
                    session.ForceStop();
                }
            }

            sessionStateChangeNotifier.SessionStarted -= SessionStateChangeNotifier_SessionStarted;
            sessionStateChangeNotifier.SessionUpdated -= SessionStateChangeNotifier_SessionUpdated;
            sessionStateChangeNotifier.SessionAssociationUpdated -= SessionStateChangeNotifier_SessionAssociationUpdated;
            sessionStateChangeNotifier.SessionCoverageCursorUpdated -= SessionStateChangeNotifier_SessionCoverageCursorUpdated;
            started = false;
        }

        private void SessionStateChangeNotifier_SessionAssociationUpdated(object? sender, RecorderSessionAssociationInfo e)
        {
            lock (dicLock)
            {
                // Uses the two-argument overload, which looks up both wrappers itself; either one
                // may still be missing, and then the link is parked.
                AssociateSessionWithChild(e.MainSessionInfo, e.AssociateSessionInfo);
            }
        }

        private void SessionStateChangeNotifier_SessionUpdated(object? sender, RecorderSessionInfo e)
        {
            lock (dicLock)
            {
                // Null means either the key is unknown or its start event arrived with incomplete
                // info.
                var sqlRaceSessionWrapper = sqlSessionRepository.Get(e.SessionKey);

                //If it's a futured session, we move the session creation to this point
                if (sqlRaceSessionWrapper is null && sessionCreatedDictionary.TryGetValue(e.SessionKey, out var created) && created is false)
                {
                    // A key marked false is pending from SessionStarted, so the wrapper is created
                    // from this update's info and the key is marked true. Further updates then
                    // reach the existing wrapper instead of creating another.
                    CreateSession(e);
                    sessionCreatedDictionary[e.SessionKey] = true;
                }

                //If the session is still not found, then we simply return.
                if (sqlRaceSessionWrapper is null)
                {
                    // This also covers the update that just created the wrapper: the local still
                    // holds null, so that event is not passed to Update, but the factory has
                    // already received it.
                    return;
                }
                sqlRaceSessionWrapper.Update(e);
            }
        }

        private void SessionStateChangeNotifier_SessionCoverageCursorUpdated(object? sender, RecorderCoverageCursorInfo e)
        {
            lock (dicLock)
            {
                // Cursor updates for keys with no wrapper are dropped; they are not queued.
                var sqlRaceSessionWrapper = sqlSessionRepository.Get(e.SessionKey);
                if (sqlRaceSessionWrapper is null)
                {
                    return;
                }
                sqlRaceSessionWrapper.UpdateCoverageCursor(e);
            }
        }

        /// <summary>
        /// The string argument is the session key. The handler is detached, SessionFinished is
        /// raised while the wrapper is still in the repository, and then the wrapper is removed and
        /// the notifier is told the session is complete.
        /// </summary>
        private void SqlRaceSessionWrapper_SessionStopped(object? sender, string e)
        {
            lock (dicLock)
            {
                var sqlRaceSessionWrapper = sqlSessionRepository.Get(e);
                if (sqlRaceSessionWrapper is null)
                {
                    return;
                }

                sqlRaceSessionWrapper.SessionStopped -= SqlRaceSessionWrapper_SessionStopped;
                SessionFinished?.Invoke(this, EventArgs.Empty);
                // The sessionCreatedDictionary entry stays true after removal, so a later start
                // event for the same key returns at the duplicate check and does not recreate the
                // session.
                sqlSessionRepository.Remove(e);
                sessionStateChangeNotifier.MarkSessionAsComplete(e);
            }
        }

        private void SessionStateChangeNotifier_SessionStarted(object? sender, RecorderSessionInfo e)
        {
            lock (dicLock)
            {
                var sqlRaceSessionWrapper = sqlSessionRepository.Get(e.SessionKey);
                // Skips keys that already have a wrapper or were already created. A key marked
                // false (pending) falls through, so a repeated start event can retry creation.
                if (sqlRaceSessionWrapper is not null || (sessionCreatedDictionary.TryGetValue(e.SessionKey, out var created) && created is true))
                {
                    return;
                }

                // Creation needs a non-empty Type, Identifier, DataSource and SessionKey. If, for
                // example, the Identifier is empty, the key is marked false and creation waits for
                // a SessionUpdated event.
                if (e.Type != string.Empty && e.Identifier != string.Empty && e.DataSource != string.Empty && e.SessionKey != string.Empty)
                {
                    CreateSession(e);
                    sessionCreatedDictionary[e.SessionKey] = true;
                }
                else
                {
                    //SessionInfo is not fully ready, cancel session creation.
                    sessionCreatedDictionary[e.SessionKey] = false;
                }
            }
        }

        private void CreateSession(RecorderSessionInfo sessionInfo)
        {
            // The wrapper is started and stored before any association work, so the lookups below
            // and in AssociateSessionWithChild can find it.
            var sqlRaceSessionWrapper = this.sqlRaceSessionWrapperFactory.Create(sessionInfo);
            sqlRaceSessionWrapper.Start();
            sqlSessionRepository.AddOrUpdate(sessionInfo.SessionKey, sqlRaceSessionWrapper);

            // A parked entry under this key has one of two origins. A non-"Session" type means
            // this session was parked as an associate waiting for its main session, so it is
            // linked to that main. A "Session" type means this is a main session that associates
            // were waiting on, so each of them is linked, and any still missing is parked again
            // under its own key.
            if (futureSessionAssociations.TryGetValue(sessionInfo.SessionKey, out var value))
            {
                if (sessionInfo.Type != "Session")
                {
                    var mainSessionWrapper = sqlSessionRepository.Get(value.MainSessionInfo.SessionKey);
                    AssociateSessionWithChild(value.MainSessionInfo, sessionInfo, mainSessionWrapper, sqlRaceSessionWrapper); //session info is the associate session here
                }
                else if (sessionInfo.Type == "Session")
                {
                    foreach (var associateSession in value.associateSessions)
                    {
                        var associateSessionWrapper = sqlSessionRepository.Get(associateSession.SessionKey);
                        AssociateSessionWithChild(sessionInfo, associateSession, sqlRaceSessionWrapper, associateSessionWrapper); //session info is the main session here
                    }
                }
                // Removed after the replay; a replay that finds a wrapper still missing re-parks
                // under that wrapper's key.
                futureSessionAssociations.Remove(sessionInfo.SessionKey);
            }

            // The query is lazy, so GetSessionInfo runs during the loop below. Keys for which the
            // provider returns null are skipped.
            var prevAvailSessions = sessionInfo.AssociateSessionKeys.Select(associateSessionKey =>
                sessionInfoProvider.GetSessionInfo(sessionInfo.DataSource,
                    associateSessionKey))
                .Where(associateSessionInfo => associateSessionInfo is not null);

            foreach (var associateSessionInfo in prevAvailSessions)
            {
                var associateSessionWrapper = sqlSessionRepository.Get(associateSessionInfo.SessionKey);
                AssociateSessionWithChild(sessionInfo, associateSessionInfo, sqlRaceSessionWrapper, associateSessionWrapper); //session info is the main session here
            }

            // Subscribed only after associations are processed. SessionStarted is raised last,
            // with the caller still holding dicLock.
            sqlRaceSessionWrapper.SessionStopped += SqlRaceSessionWrapper_SessionStopped;
            SessionStarted?.Invoke(this, EventArgs.Empty);
        }

        private void AssociateSessionWithChild(RecorderSessionInfo mainSessionInfo, RecorderSessionInfo associateSessionInfo)
        {
            var mainSessionWrapper = sqlSessionRepository.Get(mainSessionInfo.SessionKey);
            var associateSessionWrapper = sqlSessionRepository.Get(associateSessionInfo.SessionKey);
            AssociateSessionWithChild(mainSessionInfo, associateSessionInfo, mainSessionWrapper, associateSessionWrapper);
        }

        /// <summary>
        /// Both wrappers may be null. When the main session is missing, the associate is appended
        /// to the list parked under the main key, so several associates can wait on one main.
        /// </summary>
        private void AssociateSessionWithChild(RecorderSessionInfo mainSessionInfo, RecorderSessionInfo associateSessionInfo, ISqlRaceSessionWrapper? mainSession, ISqlRaceSessionWrapper? associateSession)
        {
            try
            {
                if (mainSession is null)
                {
                    logger.Warning($"Main session {mainSessionInfo.Identifier} has not been created yet. Noting it down for later.");
                    if (futureSessionAssociations.TryGetValue(mainSessionInfo.SessionKey, out var value))
                    {
                        value.associateSessions.Add(associateSessionInfo);
                    }
                    else
                    {
                        futureSessionAssociations[mainSessionInfo.SessionKey] = (mainSessionInfo, new List<RecorderSessionInfo> { associateSessionInfo });
                    }
                    return;
                }

                // Generate the Virtual new Associated session Id, decoupling it with the version on the session key.
                string sessionType = associateSessionInfo.Type == "VirtualSession" ? "VIRT" : associateSessionInfo.Type;
                // For example, a main identifier "RUN1" with an associate of type "VirtualSession"
                // and Version 7 gives "RUN1.VIRT.007". Other types keep their own name in the
                // middle part.
                string virtualIdentifier = $"{mainSession.ClientSessionWrapper.SessionIdentifier}.{sessionType}.{associateSessionInfo.Version:D3}";

                // construct session info off of associatesession ,just with a virtual identifer
                RecorderSessionInfo associateSessionInfoWithVirtualIdentifier = new(associateSessionInfo.SessionKey, virtualIdentifier, sessionType, associateSessionInfo.DataSource, associateSessionInfo.Version, associateSessionInfo.Historical, associateSessionInfo.SessionDetails, associateSessionInfo.UtcOffset, associateSessionInfo.AssociateSessionKeys);

                if (associateSession is not null)
                {
                    // If the main session already lists this associate key, nothing is renamed or
                    // added, so a repeated association event is harmless.
                    if (mainSession.ClientSessionWrapper.CheckAssociateSession(associateSession.ClientSessionWrapper.SessionKey))
                    {
                        logger.Info($"Associate session {associateSessionInfo.SessionKey} has already been associated with Main Session {mainSessionInfo.SessionKey}.");
                        return;
                    }
                        // The associate's client session is renamed to the virtual identifier
                        // before the main session records it, so both sides use the same
                        // identifier.
                        associateSession.ClientSessionWrapper.UpdateIdentifier(virtualIdentifier);
                    mainSession.UpdateAssociates(virtualIdentifier, (int)associateSessionInfo.Version, sessionType, associateSession.ClientSessionWrapper.SessionKey);
                    logger.Info($"Successfully associated session {virtualIdentifier} to {mainSession.ClientSessionWrapper.SessionIdentifier}");
                }
                else
                {
                    // The associate is parked under its own key with the virtual-identifier info,
                    // replacing any earlier entry for that key. CreateSession then treats it as an
                    // associate waiting for this main session.
                    futureSessionAssociations[associateSessionInfo.SessionKey] = (mainSessionInfo, new List<RecorderSessionInfo> { associateSessionInfoWithVirtualIdentifier });
                    logger.Warning($"Associate Session {associateSessionInfo.SessionKey} has not been created yet. Noting it down for later.");
                }
            }
            catch (Exception e)
            {
                // Every failure is logged and swallowed, so one bad association does not stop the
                // calling event handler or the rest of a replay loop.
                logger.Error($"Unable to associate session {associateSessionInfo.Identifier} to {mainSessionInfo.Identifier} due to {e}.");
            }
        }
    }
}
