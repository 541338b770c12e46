/*
 * Keeps client session wrappers by session key in thread-safe dictionaries, together with the main
 * session, type and version that each associate session belongs to. An associate session can be
 * retained only once both its info and its wrapper are registered. Retained entries are keyed by
 * main key, type and version, so retaining again for the same triple replaces the earlier entry.
 * Retained sessions are taken out later either by type and version or all together for one main
 * session, and taking removes them from the map.
 */
using System.Collections.Concurrent;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Session;
using PRIDETIX.SqlRace.Domain;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers;

internal class ClientSessionWrapperProvider : IClientSessionWrapperProvider
{
    private readonly ConcurrentDictionary<string, IClientSessionWrapper> clientSessionWrappers = new();
    private readonly ConcurrentDictionary<string, (string MainSessionKey, string SessionType, int Version)> associateSessionInfoByAssociateSessionKey = new();
    private readonly ConcurrentDictionary<(string MainSessionKey, string SessionType , int Version), RetainedAssociateSession> retainedAssociateSessions = new();
    public IReadOnlyList<(string SessionKey, IClientSessionWrapper ClientSession)> GetAllClientSessions()
    {
        // Returns a snapshot list, so callers can iterate it while sessions are added or removed
        // concurrently.
        return clientSessionWrappers.Select(kvp => (kvp.Key, kvp.Value)).ToList();
    }

    public void RemoveClientSession(string sessionKey)
    {
        clientSessionWrappers.TryRemove(sessionKey, out _);
    }

    public void SetClientSession(string sessionKey, IClientSessionWrapper clientSessionWrapper)
    {
        // TryAdd keeps the first wrapper registered for a key; a second call with the same key is
        // silently ignored rather than replacing it.
        clientSessionWrappers.TryAdd(sessionKey,clientSessionWrapper);
    }

    public bool TryGetClientSession(string sessionKey, out IClientSessionWrapper clientSessionWrapper)
    {
        return clientSessionWrappers.TryGetValue(sessionKey, out clientSessionWrapper);
    }

    public void SetAssociateSessionInfo(string associateSessionKey, string mainSessionKey, string sessionType, int version)
    {
        // Indexer assignment overwrites, so the latest info set for an associate key wins.
        associateSessionInfoByAssociateSessionKey[associateSessionKey] = (mainSessionKey, sessionType, version);
    }

    public bool TryRetainAssociateSession(string associateSessionKey)
    {
        // Both the info and the wrapper must be present. If either SetAssociateSessionInfo or
        // SetClientSession has not run for this key, nothing is retained and false is returned.
        if (!associateSessionInfoByAssociateSessionKey.TryGetValue(associateSessionKey, out var associateSessionInfo)
            || !clientSessionWrappers.TryGetValue(associateSessionKey, out var clientSessionWrapper))
        {
            return false;
        }

        retainedAssociateSessions[(associateSessionInfo.MainSessionKey, associateSessionInfo.SessionType, associateSessionInfo.Version)] =
            new RetainedAssociateSession(associateSessionInfo.MainSessionKey, associateSessionKey, associateSessionInfo.SessionType, associateSessionInfo.Version, clientSessionWrapper);
        return true;
    }

    public bool TryTakeRetainedAssociateSession(string sessionType, int version, out RetainedAssociateSession retainedAssociateSession)
    {
        // Returns the first retained session matching type and version in key enumeration order,
        // whatever its main session is; if another thread removes that entry first, TryRemove
        // fails and the loop moves on to the next match.
        foreach (var key in retainedAssociateSessions.Keys)
        {
            if (key.SessionType != sessionType || key.Version != version)
            {
                continue;
            }

            if (retainedAssociateSessions.TryRemove(key, out retainedAssociateSession))
            {
                return true;
            }
        }

        retainedAssociateSession = null!;
        return false;
    }

    public IReadOnlyList<RetainedAssociateSession> TakeRetainedAssociateSessions(string mainSessionKey)
    {
        var taken = new List<RetainedAssociateSession>();

        foreach (var key in retainedAssociateSessions.Keys.Where(x => x.MainSessionKey == mainSessionKey))
        {
            if (retainedAssociateSessions.TryRemove(key, out var retainedAssociateSession))
            {
                taken.Add(retainedAssociateSession);
            }
        }

        return taken;
    }

    public bool TryGetAssociateSessionInfo(string associateSessionKey, out (string MainSessionKey, string SessionType, int Version)? associateSessionInfo)
    {
        if (associateSessionInfoByAssociateSessionKey.TryGetValue(associateSessionKey, out var info))
        {
            associateSessionInfo = info;
            return true;
        }

        associateSessionInfo = null;
        return false;
    }
}
