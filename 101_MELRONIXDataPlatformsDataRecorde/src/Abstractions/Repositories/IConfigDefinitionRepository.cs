/*
 * Stores configuration definitions of any type, keyed by data source, session key and group name.
 * Get, set and update are all try-style and report success as a bool.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Repositories
{
    internal interface IConfigDefinitionRepository
    {
        bool TryGet<T>((string dataSource, string sessionKey, string groupName) key, out T value);
        bool TrySet<T>((string dataSource, string sessionKey, string groupName) key, T value);
        bool ContainsKey((string dataSource, string sessionKey, string groupName) key);
        bool TryUpdate<T>((string dataSource, string sessionKey, string groupName) key, T value);
    }
}
