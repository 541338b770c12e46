/*
 * Declares the connection-specific repository that stores a configuration set's child items along
 * with channel and group mappings for a session. It fills child items for one set, for several
 * sets, or for one set limited to named parameters.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration
{
    /// <summary>
    /// A configuration set
    /// </summary>
    internal interface IConfigurationSetChildItemsRepository : IConnectionSpecific
    {
        void Add(ConfigurationSet configurationSet, List<KeyValuePair<string, uint>> channelMappings,
                   List<KeyValuePair<string, string>> groupMappinngs, int sessionId, IDataHelper dataHelper);

        void PopulateChildItems(ConfigurationSet configurationSet);

        void PopulateChildItems(List<ConfigurationSet> configurationSets);

        void PopulateChildItems(ConfigurationSet configurationSet, IEnumerable<string> parametersToLoad);
    }
}
