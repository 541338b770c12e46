using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Session
{
    /// <summary>
    /// Remembers the configuration set ids that have already been used.
    /// </summary>
    internal class ConfigurationSetTracker
    {
        /// <summary>
        /// Grows for the tracker's lifetime; ids are never removed.
        /// </summary>
        private readonly HashSet<string> usedConfigurationSetIds = new HashSet<string>();
        private readonly object usedConfigurationSetIdsLock = new object();

        /// <summary>
        /// Returns the ids from the list that have not yet been used.
        /// </summary>
        public HashSet<string> GetUnused(IList<string> configurationSetIds)
        {
            // Check and mark are separate locked calls, so two callers may both see the same id as
            // unused before either marks it.
            lock (usedConfigurationSetIdsLock)
            {
                // Duplicates in the input collapse to one entry; an empty list returns an empty
                // set.
                var unused = new HashSet<string>(configurationSetIds.Count);

                foreach (var id in configurationSetIds)
                {
                    if (!usedConfigurationSetIds.Contains(id))
                    {
                        unused.Add(id);
                    }
                }

                return unused;
            }
        }

        /// <summary>
        /// Marks the supplied ids as used.
        /// </summary>
        public void MarkUsed(IEnumerable<string> configurationSetIds)
        {
            lock (usedConfigurationSetIdsLock)
            {
                usedConfigurationSetIds.UnionWith(configurationSetIds);
            }
        }
    }
}
