/*
 * Hands out one config definition repository per session key and creates it on first request; a
 * single lock serialises every access to the plain dictionary.
 */
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Repositories;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Repositories;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Providers;

internal class ConfigDefinitionRepositoryProvider : IConfigDefinitionRepositoryProvider
{
    private readonly Dictionary<string, ConfigDefinitionRepository> repositories = new();
    private readonly object configDefinitionLock = new();

    public IConfigDefinitionRepository GetRepository(string sessionKey)
    {
        lock (configDefinitionLock)
        { 
            // Lookup and insert happen under the same lock, so two callers asking for a new key at
            // the same time receive the same repository.
            if (repositories.TryGetValue(sessionKey, out var repository))
            {
                return repository;
            }

            var newConfigDefinitionRepository = new ConfigDefinitionRepository();
            repositories.TryAdd(sessionKey, newConfigDefinitionRepository);
            return newConfigDefinitionRepository;
        }
    }

    public void RemoveAll()
    {
        lock (configDefinitionLock)
        {
            repositories.Clear();
        }
    }

    /// <summary>
    /// Removes the repository only from this map; a later GetRepository for that key creates a new
    /// one.
    /// </summary>
    public void RemoveRepository(string sessionKey)
    {
        lock (configDefinitionLock)
        {
            repositories.Remove(sessionKey, out _);
        }
    }
}
