/*
 * Tracks which streams of each session have started and stopped and whether an end was requested.
 * It ends the session through the end-session writer only once the stopped count catches up with
 * the active count. After ending it raises SessionCompleted and removes the tracker. Every start,
 * stop and end call runs under one lock. A session stop that finds no tracker ends the session at
 * once. Stream names are folded so that the aliases of the main stream count as one.
 */
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.SessionManagement;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining;

/// <summary>
/// Holds back the end of a session until all of its streams have stopped. An end request that
/// arrives early is remembered and is replayed when the last stream stops.
/// </summary>
internal class SessionCompletionMonitor : ISessionCompletionMonitor
{
    private const string MainStreamAlternativeName = "SysStream.MainStream";
    private const string MainStreamName = "Main";

    public event EventHandler<string>? SessionCompleted;

    private readonly IEndSessionSqlRaceWriter endSessionSqlRaceWriter;
    private readonly ILogger logger;
    /// <summary>
    /// Keyed by session key. The first start or stop call for a key creates its entry, and ending
    /// the session removes it, so a later call for the same key starts a fresh tracker.
    /// </summary>
    private readonly Dictionary<string, SessionCompletionInfoTracker> sessionCompletionInfoTrackers = new();
    private readonly object streamMonitorLock = new();

    public SessionCompletionMonitor(IEndSessionSqlRaceWriter endSessionSqlRaceWriter, ILogger logger)
    {
        this.endSessionSqlRaceWriter = endSessionSqlRaceWriter;
        this.logger = logger;
    }

    /// <summary>
    /// This locks streamMonitorLock. The other callers already hold streamMonitorLock and the
    /// lock is reentrant.
    /// </summary>
    public void OnSessionStarted(string sessionKey, string streamName)
    {
        lock (streamMonitorLock)
        {
            if (!sessionCompletionInfoTrackers.TryGetValue(sessionKey, out var sessionStreamMonitor))
            {
                sessionStreamMonitor = new SessionCompletionInfoTracker();
                sessionCompletionInfoTrackers[sessionKey] = sessionStreamMonitor;
            }
            sessionCompletionInfoTrackers[sessionKey] = sessionStreamMonitor!;
        }
    }

    public void OnSessionStopped(string sessionKey)
    {
        lock (streamMonitorLock)
        {
            logger.Info("Ending session " + sessionKey);
            // No tracker means no stream was seen for this key, or the session was already ended
            // and removed, so there is nothing to wait for.
            if (!sessionCompletionInfoTrackers.TryGetValue(sessionKey, out var sessionStreamMonitor))
            {
                logger.Info("Failed to find session " + sessionKey + ". Ending the session anyways.");
                endSessionSqlRaceWriter.EndSession(sessionKey);
                SessionCompleted?.Invoke(this, sessionKey);
                return;
            }
            // This is set before the count check so that, if the end is deferred, OnStreamStopped
            // knows to retry it.
            sessionStreamMonitor.SessionEnded = true;
            // If more streams are active than stopped, the end is deferred. OnStreamStopped calls
            // this method again when the last stream stops.
            if (sessionStreamMonitor.ActiveStreams.Count > sessionStreamMonitor.StoppedStreams.Count)
            {
                logger.Info("The number of stopped streams is not the same as the active streams " + sessionKey);
                return;
            }
            // For example, ActiveStreams {Main, Lap} and StoppedStreams {Main, Lap} give 2 <= 2,
            // so the session ends here. SessionCompleted handlers run while the lock is still
            // held.
            endSessionSqlRaceWriter.EndSession(sessionKey);
            SessionCompleted?.Invoke(this, sessionKey);
            sessionCompletionInfoTrackers.Remove(sessionKey);
        }
    }

    public void OnStreamStarted(string sessionKey, string streamName)
    {
        lock (streamMonitorLock)
        {
            // Folding before adding lets a start as "Essentials" and a stop as
            // "SysStream.MainStream" match the same entry, "Main".
            streamName = RenameMainStream(streamName);
            if (!sessionCompletionInfoTrackers.TryGetValue(sessionKey, out var sessionStreamMonitor))
            {
                // A stream can arrive before any session start. This creates the tracker with
                // SessionEnded still false.
                OnSessionStarted(sessionKey, streamName);
                sessionStreamMonitor = sessionCompletionInfoTrackers[sessionKey];
            }

            sessionStreamMonitor.ActiveStreams.Add(streamName);
        }
    }

    public void OnStreamStopped(IPacketContainer packetContainer)
    {
        lock (streamMonitorLock)
        {
            var streamName = RenameMainStream(packetContainer.StreamName);
            if (!sessionCompletionInfoTrackers.TryGetValue(packetContainer.SessionKey, out var sessionStreamMonitor))
            {
                OnSessionStarted(packetContainer.SessionKey, streamName);
                sessionStreamMonitor = sessionCompletionInfoTrackers[packetContainer.SessionKey];
            }

            // Only counts are compared, not names. A stopped name that never started still raises
            // the stopped count, and repeated stops of one name count once.
            sessionStreamMonitor.StoppedStreams.Add(streamName);
            // The end is retried only when OnSessionStopped was already called and deferred. With
            // SessionEnded false, the stop is just recorded.
            if (sessionStreamMonitor.SessionEnded && sessionStreamMonitor.ActiveStreams.Count <= sessionStreamMonitor.StoppedStreams.Count)
            {
                OnSessionStopped(packetContainer.SessionKey);
            }
        }
    }

    /// <summary>
    /// Null, empty and the three main-stream aliases all become "Main". Any other name is kept as
    /// it is, compared case-sensitively.
    /// </summary>
    private static string RenameMainStream(string streamName)
    {
        if (string.IsNullOrEmpty(streamName) || streamName == MainStreamAlternativeName || streamName == "Essentials" || streamName == "Essential")
        {
            return MainStreamName;
        }

        return streamName;
    }
}
