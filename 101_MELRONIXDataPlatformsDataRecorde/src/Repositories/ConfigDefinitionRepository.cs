using System.Collections.Concurrent;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Repositories;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Repositories
{
    /// <summary>
    /// In-memory definitions keyed by data source, session key and group name. A value read back
    /// as another type than it was stored under counts as absent.
    /// </summary>
    internal class ConfigDefinitionRepository : IConfigDefinitionRepository
    {
        private readonly ConcurrentDictionary<(string dataSource, string sessionKey, string groupName), object> definitions = new();

        public bool TryGet<T>((string dataSource, string sessionKey, string groupName) key, out T value)
        {
            // The type test is why a key stored under another type reads as absent instead of
            // throwing.
            if (definitions.TryGetValue(key, out var stored) && stored is T typed)
            {
                value = typed;
                return true;
            }

            value = default;
            return false;
        }

        /// <summary>
        /// Never overwrites: returns false when the key already exists, leaving the first value in
        /// place.
        /// </summary>
        public bool TrySet<T>((string dataSource, string sessionKey, string groupName) key, T value)
        {
            return definitions.TryAdd(key, value);
        }

        public bool ContainsKey((string dataSource, string sessionKey, string groupName) key)
        {
            return definitions.ContainsKey(key);
        }

        /// <summary>
        /// Replaces only the value read just before; if another thread changed it in between, this
        /// returns false. An absent key is never added.
        /// </summary>
        public bool TryUpdate<T>((string dataSource, string sessionKey, string groupName) key, T value)
        {
            if (!definitions.TryGetValue(key, out var current))
            {
                return false;
            }

            return definitions.TryUpdate(key, value, current);
        }
    }
}
