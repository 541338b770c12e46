/*
 * Tracks the open sessions in a thread-safe dictionary keyed by SessionKeyContext. After every
 * add, remove and dispose it reports the new entry count to ActiveSessionManagerMetrics. Lookups
 * by context read the dictionary directly, while lookups by numeric Id or by SessionKey scan all
 * entries. Dispose empties the table and reports a count of zero; a second call does nothing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Diagnostics;

namespace PRIDETIX.SqlRace.Domain;

internal sealed class ActiveSessionManager : IActiveSessionManager, IDisposable
{
    private readonly ConcurrentDictionary<SessionKeyContext, SessionBase> activeSessionTable;
    private bool disposed = false;
    public ActiveSessionManager()
    {
        activeSessionTable = new ConcurrentDictionary<SessionKeyContext, SessionBase>();
    }

    public int Count => activeSessionTable.Count;

    /// <summary>
    /// Exposes the live table itself, so any entry added or removed through it skips the metrics
    /// update that Add and Remove perform.
    /// </summary>
    public IDictionary<SessionKeyContext, SessionBase> Sessions => activeSessionTable;

    public void Add(SessionKeyContext context, SessionBase session)
    {
        // TryAdd leaves an existing entry in place when the context is already present, so a
        // duplicate add keeps the first session and raises no error.
        activeSessionTable.TryAdd(context, session);
        ActiveSessionManagerMetrics.UpdateActiveSessionCount(Count);
    }

    public ICollection<SessionKeyContext> GetAllSessionContexts()
    {
        return activeSessionTable.Keys;
    }

    public ICollection<SessionBase> GetAllSessions()
    {
        return activeSessionTable.Values;
    }

    public SessionBase GetSession(SessionKeyContext context)
    {
        activeSessionTable.TryGetValue(context, out var returnValue);
        return returnValue;
    }

    public SessionBase GetSession(int sessionId)
    {
        // A linear scan over all entries that returns the first session with a matching Id in
        // enumeration order, or null when none matches.
        foreach(var session in activeSessionTable)
        {
            if(session.Value.Id == sessionId)
            {
                return session.Value;
            }
        }
        return null;
    }
    public SessionBase GetSession(SessionKey sessionKey)
    {
        foreach(var session in activeSessionTable)
        {
            if(session.Value.Key == sessionKey)
            {
                return session.Value;
            }
        }

        return null;
    }

    public void Remove(SessionKeyContext context)
    {
        if (!activeSessionTable.TryRemove(context, out _))
        {
            Log.Warn("ActiveSessionManager::Remove Unable to remove element " + context.ToString());
        }

        ActiveSessionManagerMetrics.UpdateActiveSessionCount(Count);
    }

    public void Dispose()
    {
        Dispose(true);
    }

    void Dispose(bool disposing)
    {
        if (!disposed)
        {
            if (disposing)
            {
                activeSessionTable.Clear();
                ActiveSessionManagerMetrics.UpdateActiveSessionCount(Count);
            }

            disposed = true;
        }
    }
}
