/*
 * Keeps one session config per session key, each built around that session's client wrapper, and
 * clears a config's cache when it leaves the map. Adding the same key twice throws rather than
 * replacing the existing config.
 */
using System.Collections.Concurrent;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Repositories;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Session;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Repositories;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers;

internal class SqlRaceSessionConfigProvider : ISqlRaceSessionConfigProvider
{
    private readonly ConcurrentDictionary<string, SqlRaceSessionConfig> sessionConfigsBySessionKey = new();
    
    public void AddSessionConfig(string sessionKey, IClientSessionWrapper clientSessionWrapper)
    {
        // A duplicate key throws instead of being ignored, so callers must remove a session's
        // config before adding it again.
        if (!sessionConfigsBySessionKey.TryAdd(sessionKey, new SqlRaceSessionConfig(clientSessionWrapper)))
        {
            throw new InvalidOperationException($"Session config for session key '{sessionKey}' already exists.");
        }
    }

    public bool TryGetSessionConfig(string sessionKey, out ISqlRaceSessionConfig? sqlRaceSessionConfig)
    {
        var result = sessionConfigsBySessionKey.TryGetValue(sessionKey, out var sessionConfig);
        // Hands the concrete config out through the interface-typed out parameter; on a miss it is
        // null and the result is false.
        sqlRaceSessionConfig = sessionConfig;
        return result;
    }
    
    public void RemoveSessionConfig(string sessionKey)
    {
        if(sessionConfigsBySessionKey.TryRemove(sessionKey, out var sessionConfig))
        {
            sessionConfig.ClearCache();
        }
    }
    
    public void RemoveAll()
    {
        foreach (var sessionConfig in sessionConfigsBySessionKey.Values)
        {
            sessionConfig.ClearCache();
        }
        sessionConfigsBySessionKey.Clear();
    }
}
