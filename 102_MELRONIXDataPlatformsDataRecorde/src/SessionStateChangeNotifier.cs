/*
 * Chooses which recorder session is read for the configured data source, one per session type, and
 * relays session and stream events outward. Session events from sessionInfoProvider create, start,
 * replace or stop packet readers through packetReaderManager, and a completed stream can stop a
 * session once all its streams are closed. State is three dictionaries guarded by syncRoot: the
 * active session key per (data source, type), a queue of waiting sessions per pair, and the last
 * started info per key. Initialise subscribes and then starts readers for existing sessions; Stop
 * undoes both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Google.Protobuf;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.PacketReaderContainers;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Providers;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions;
using MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Shared.Abstractions;
using MA.Streaming.Abstraction;
using ICoverageCursorInfo = MELRONIX.DataPlatforms.Streaming.Support.Lib.Core.Contracts.ReadingModule.Abstractions.ICoverageCursorInfo;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader;

internal class SessionStateChangeNotifier(ISessionInfoProvider sessionInfoProvider,
                                          IPacketReadingConfiguration packetReadingConfiguration,
                                          IPacketReaderManager packetReaderManager) : ISessionStateChangeNotifier, IStreamApiReaderModuleService
{
    /// <summary>
    /// At most one key per pair: CheckAndStartSession adds with TryAdd, which keeps an existing
    /// entry, and StopPacketReaderAndUnsubscribe removes it.
    /// </summary>
    private readonly Dictionary<(string DataSource, string Type), string> activeSessions = [];

    /// <summary>
    /// Sessions waiting for their pair to free up, or whose reader refused to start, in arrival
    /// order.
    /// </summary>
    private readonly Dictionary<(string dataSource, string type), Queue<RecorderSessionInfo>> queuedSessions = [];
    /// <summary>
    /// Lets MarkSessionAsComplete find a session's pair from its key alone.
    /// </summary>
    private readonly Dictionary<string, RecorderSessionInfo> activeSessionInfos = [];

    /// <summary>
    /// SessionStarted, SessionStopped and SessionUpdated are raised while this is held, so their
    /// subscribers run inside the lock.
    /// </summary>
    private readonly object syncRoot = new();

    public event EventHandler<RecorderSessionInfo> SessionStarted;

    public event EventHandler<RecorderSessionInfo> SessionStopped;

    public event EventHandler<RecorderSessionInfo> SessionUpdated;

    public event EventHandler<RecorderSessionAssociationInfo> SessionAssociationUpdated;

    public event EventHandler<RecorderStreamInfo> StreamStarted;

    public event EventHandler<RecorderCoverageCursorInfo> SessionCoverageCursorUpdated;
    
    public bool IsInitialized { get; private set; }

    /// <summary>
    /// Takes the oldest waiting session for the finished session's pair and tries to start it; an
    /// unknown key or a missing or empty queue does nothing.
    /// </summary>
    public void MarkSessionAsComplete(string sessionKey)
    {
        lock (syncRoot)
        {
            if (!activeSessionInfos.TryGetValue(sessionKey, out var session))
            {
                return;
            }

            if (queuedSessions.TryGetValue((session.DataSource, session.Type), out var sessionQueue) &&
                sessionQueue.TryDequeue(out var nextSession))
            {
                // The 2000 ms wait runs on a pool thread before the lock is taken, so this call
                // releases syncRoot at once; a start that still fails puts the session back at the
                // end of its queue.
                Task.Run(() =>
                {
                    Task.Delay(2000).Wait();
                    lock (syncRoot)
                    {
                        CheckAndStartSession(nextSession);
                    }
                });
            }
        }
    }

    /// <summary>
    /// Handlers are attached before the scan, so a session announced meanwhile waits on syncRoot
    /// instead of being missed.
    /// </summary>
    public void Initialise()
    {
        if (IsInitialized)
        {
            return;
        }
        
        sessionInfoProvider.SessionStarted += SessionInfoProvider_SessionStarted;
        sessionInfoProvider.SessionStopped += SessionInfoProvider_SessionStopped;
        sessionInfoProvider.SessionUpdated += SessionInfoProvider_SessionUpdated;
        sessionInfoProvider.SessionAssociationUpdated += SessionInfoProvider_SessionAssociationUpdated;

        packetReaderManager.StreamReadingStarted += SupportLibApi_StreamReadingStarted;
        packetReaderManager.StreamReadingCompleted += SupportLibApi_StreamReadingCompleted;
        packetReaderManager.CoverageCursorUpdated += SupportLibApi_SessionCoverageCursorUpdated;


        // On failure all seven subscriptions are removed and the exception rethrown with
        // IsInitialized still false, so Initialise can be retried.
        try
        {
            lock (syncRoot)
            {
                GetAndStartRecordingCurrentSessions();
            }
        }
        catch
        {
            sessionInfoProvider.SessionStarted -= SessionInfoProvider_SessionStarted;
            sessionInfoProvider.SessionStopped -= SessionInfoProvider_SessionStopped;
            sessionInfoProvider.SessionUpdated -= SessionInfoProvider_SessionUpdated;
            sessionInfoProvider.SessionAssociationUpdated -= SessionInfoProvider_SessionAssociationUpdated;
            packetReaderManager.StreamReadingStarted -= SupportLibApi_StreamReadingStarted;
            packetReaderManager.StreamReadingCompleted -= SupportLibApi_StreamReadingCompleted;
            packetReaderManager.CoverageCursorUpdated -= SupportLibApi_SessionCoverageCursorUpdated;
            throw;
        }

        IsInitialized = true;
    }

    public void Stop()
    {
        if (!IsInitialized)
        {
            return;
        }
        
        sessionInfoProvider.SessionStarted -= SessionInfoProvider_SessionStarted;
        sessionInfoProvider.SessionStopped -= SessionInfoProvider_SessionStopped;
        sessionInfoProvider.SessionUpdated -= SessionInfoProvider_SessionUpdated;
        sessionInfoProvider.SessionAssociationUpdated -= SessionInfoProvider_SessionAssociationUpdated;
        sessionInfoProvider.SessionAssociationUpdated -= SessionInfoProvider_SessionAssociationUpdated;

        packetReaderManager.StreamReadingStarted -= SupportLibApi_StreamReadingStarted;
        packetReaderManager.StreamReadingCompleted -= SupportLibApi_StreamReadingCompleted;
        packetReaderManager.CoverageCursorUpdated -= SupportLibApi_SessionCoverageCursorUpdated;

        
        // Each active key is resolved back to its session info, which the stop needs for data
        // source and type; a key the provider returns null for is skipped.
        lock (syncRoot)
        {
            foreach (var (key, value) in activeSessions)
            {
                var session = sessionInfoProvider.GetSessionInfo(key.DataSource, value);
                if (session != null)
                {
                    StopPacketReaderAndUnsubscribe(session);
                }
            }
        }
        
        IsInitialized = false;
    }

    /// <summary>
    /// The provider is queried before the lock; an unknown session is ignored, and a known one
    /// stops only if CheckAndStopSession's conditions hold.
    /// </summary>
    private void SupportLibApi_StreamReadingCompleted(object sender, IStreamInfo e)
    {
        var session = sessionInfoProvider.GetSessionInfo(e.DataSource, e.SessionKey);
        
        if (session == null)
        {
            return;
        }
        
        lock (syncRoot)
        {
            CheckAndStopSession(session);
        }
    }

    /// <summary>
    /// Per type, the group is reversed so the last-listed session comes first; if that one is
    /// historical the type is skipped, otherwise the live session with the highest Version wins,
    /// ties going to the later-listed one. Example: [A v1, B v3, C v2], all live, reverses to [C,
    /// B, A]; C is live and the maximum is 3, so B is picked. For [A live, B historical], B comes
    /// first and the type is skipped. The identifier pattern is checked afterwards, on the picked
    /// session only.
    /// </summary>
    private void GetAndStartRecordingCurrentSessions()
    {
        var sessions = sessionInfoProvider.GetAllSessions();
        if (!sessions.Any())
        {
            return;
        }

        var sessionGroup = sessions.Where(x => x.DataSource == packetReadingConfiguration.DataSource)
                                   .GroupBy(x => x.Type);
        var pickedSessions = new List<RecorderSessionInfo>();

        foreach (var session in sessionGroup.Select(sessionGroup => sessionGroup.Reverse().ToList()))
        {
            var first = session.FirstOrDefault();
            if (first == null || first.Historical)
            {
                continue;
            }


            var liveSessions = session.Where(x => !x.Historical).ToList();
            switch (liveSessions.Count)
            {
                case 0:
                    break;
                case 1:
                    pickedSessions.Add(liveSessions[0]);
                    break;
                default:
                    pickedSessions.Add(liveSessions.First(x => x.Version == liveSessions.Max(y => y.Version)));
                    break;
            }
        }

        foreach (var recorderSessionInfo in pickedSessions)
        {
            CheckCreateAndStartPacketReader(recorderSessionInfo);
        }
    }

    /// <summary>
    /// Passed straight through, with no lock and no change to tracked state.
    /// </summary>
    private void SessionInfoProvider_SessionAssociationUpdated(object sender, RecorderSessionAssociationInfo e)
    {
        SessionAssociationUpdated?.Invoke(this, e);
    }

    private void SessionInfoProvider_SessionUpdated(object sender, RecorderSessionInfo e)
    {
        lock (syncRoot)
        {
            SessionUpdatedNotified(e);
        }
    }

    private void SessionInfoProvider_SessionStopped(object sender, RecorderSessionInfo e)
    {
        lock (syncRoot)
        {
            SessionStoppedNotified(e);
        }
    }

    /// <summary>
    /// An update starts reading only when its pair has no active session and its identifier
    /// matches; SessionUpdated is raised either way, after any start.
    /// </summary>
    private void SessionUpdatedNotified(RecorderSessionInfo recorderSessionInfo)
    {
        if (!this.activeSessions.TryGetValue((recorderSessionInfo.DataSource, recorderSessionInfo.Type), out var activeSessionKey) &&
            IsWildcardMatch(recorderSessionInfo.Identifier, packetReadingConfiguration.SessionIdentifierPattern))
        {
            CheckCreateAndStartPacketReader(recorderSessionInfo);

        }

        this.SessionUpdated?.Invoke(this, recorderSessionInfo);
    }

    private void SessionStoppedNotified(RecorderSessionInfo recorderSessionInfo)
    {
        CheckAndStopSession(recorderSessionInfo);
    }

    /// <summary>
    /// Stops only when all the session's streams are closed and it is the active one for its pair,
    /// so a stop for a queued or replaced session changes nothing.
    /// </summary>
    private void CheckAndStopSession(RecorderSessionInfo recorderSessionInfo)
    {
        if (!CheckAllStreamsClosed(recorderSessionInfo.SessionKey))
        {
            return;
        }

        if (!this.activeSessions.TryGetValue((recorderSessionInfo.DataSource, recorderSessionInfo.Type),
                out var activeSessionKey))
        {
            return;
        }

        if (recorderSessionInfo.SessionKey != activeSessionKey)
        {
            return;
        }

        StopPacketReaderAndUnsubscribe(recorderSessionInfo);
    }

    private void SessionInfoProvider_SessionStarted(object sender, RecorderSessionInfo e)
    {
        lock (syncRoot)
        {
            CheckCreateAndStartPacketReader(e);
        }
    }

    /// <summary>
    /// Escapes the pattern, then turns * into .* and ? into one character, anchored and
    /// case-insensitive. Example: Run? becomes ^Run.$, matching run1 but not Run12. A match running
    /// over one second throws RegexMatchTimeoutException.
    /// </summary>
    private static bool IsWildcardMatch(string input, string wildcardPattern)
    {
        var regexPattern = "^" + System.Text.RegularExpressions.Regex.Escape(wildcardPattern)
                                       .Replace(@"\*", ".*")
                                       .Replace(@"\?", ".") + "$";

        return System.Text.RegularExpressions.Regex.IsMatch(input, regexPattern,
                                     System.Text.RegularExpressions.RegexOptions.IgnoreCase,
                                     TimeSpan.FromSeconds(1));
    }

    private void CheckCreateAndStartPacketReader(RecorderSessionInfo sessionInfo)
    {
        if (!IsWildcardMatch(sessionInfo.Identifier, packetReadingConfiguration.SessionIdentifierPattern))
        {
            return;
        }

        if (sessionInfo.DataSource != packetReadingConfiguration.DataSource)
        {
            return;
        }
        
        // The reader is created before the active check, so it exists even for a session that is
        // then left unstarted.
        packetReaderManager.CreatePacketReader(sessionInfo.DataSource, sessionInfo.SessionKey, sessionInfo.Type);
        
        // A newer or equal version takes over: it is queued and the active session stopped, for
        // MarkSessionAsComplete to dequeue later. Example: active v2, incoming v3 is queued and v2
        // stopped; incoming v1 is ignored, as is any session whose pair's active info is gone.
        if (this.activeSessions.TryGetValue((sessionInfo.DataSource, sessionInfo.Type), out var activeSessionKey))
        {
            var session = sessionInfoProvider.GetSessionInfo(sessionInfo.DataSource, activeSessionKey);
            if (session == null || session.Version > sessionInfo.Version)
            {
                return;
            }

            QueueSessionForLater(sessionInfo);
            StopPacketReaderAndUnsubscribe(session);

            return;
        }

        CheckAndStartSession(sessionInfo);
    }

    private void QueueSessionForLater(RecorderSessionInfo sessionInfo)
    {
        // A pair's queue is created on first use and kept afterwards, even when empty.
        if (!queuedSessions.TryGetValue((sessionInfo.DataSource, sessionInfo.Type), out var sessionQueue))
        {
            sessionQueue = new Queue<RecorderSessionInfo>();
            queuedSessions.Add((sessionInfo.DataSource, sessionInfo.Type), sessionQueue);
        }

        sessionQueue.Enqueue(sessionInfo);
    }
    
    private void CheckAndStartSession(RecorderSessionInfo sessionInfo)
    {
        // A refused start is queued rather than dropped, so MarkSessionAsComplete can retry it.
        if (!packetReaderManager.TryStartPacketReader(sessionInfo.DataSource, sessionInfo.SessionKey, sessionInfo.Type))
        {
            QueueSessionForLater(sessionInfo);
            return;
        }

        // TryAdd leaves an existing pair entry unchanged, while activeSessionInfos is overwritten
        // for this key either way.
        this.activeSessions.TryAdd((sessionInfo.DataSource, sessionInfo.Type), sessionInfo.SessionKey);
        activeSessionInfos[sessionInfo.SessionKey] = sessionInfo;
        SessionStarted?.Invoke(this, sessionInfo);
    }

    private bool CheckAllStreamsClosed(string sessionKey)
    {
        return packetReaderManager.CheckAllStreamsAreClosed(sessionKey);
    }

    private void StopPacketReaderAndUnsubscribe(RecorderSessionInfo sessionInfo)
    {
        // The pair is freed before the reader stops and SessionStopped is raised.
        this.activeSessions.Remove((sessionInfo.DataSource, sessionInfo.Type));
        packetReaderManager.StopPacketReader(sessionInfo.DataSource, sessionInfo.SessionKey, sessionInfo.Type);

        SessionStopped?.Invoke(this, sessionInfo);
    }

    /// <summary>
    /// Converted without the lock; the constructors take their arguments in different orders,
    /// cursor time first here and data source first for streams.
    /// </summary>
    private void SupportLibApi_SessionCoverageCursorUpdated(object sender, ICoverageCursorInfo e) => 
        SessionCoverageCursorUpdated?.Invoke(this, new RecorderCoverageCursorInfo(e.CoverageCursorTime,e.SessionKey,e.DataSource));

    private void SupportLibApi_StreamReadingStarted(object sender, IStreamInfo e) 
        => StreamStarted?.Invoke(this, new RecorderStreamInfo(e.DataSource, e.SessionKey, e.Stream));
}
