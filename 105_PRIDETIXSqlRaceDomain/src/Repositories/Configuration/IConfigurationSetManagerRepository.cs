using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Interfaces;
using SELNEVO.Core;
using SELNEVO.Configuration;
using SELNEVO.FFC.Configuration.Format;

namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration
{
    internal interface IConfigurationSetManagerRepository : IConnectionSpecific
    {
        bool SupportsFastConfiguration { get; }
        int AddFastConfigurationSet(string identifier, string description, uint ownerId, string minimumVersionToRead, FastConfigurationSetAttributes fastConfigAttributes, byte[] fastConfigData, out bool created);
        void AddFastConfiguration(string hash, FastConfigFlags flags, byte[] data);
        byte[] GetFastConfiguration(string hash);
        bool Exists(string identifier, out FastConfigurationSetAttributes fastConfigAttributes);
        /// <summary>
        /// Upgrades a legacy configuration set in the database to add a valid encrypted fast configuration.
        /// </summary>
        /// <param name="configurationSetId">The ID of the configuration set to upgrade.</param>
        /// <param name="fastConfigurationHash">The hash of the associated fast configuration entry.</param>
        void UpgradeConfigurationSet(int configurationSetId, string fastConfigurationHash);
        void AddConfiguration(ConfigurationSet configurationSet, List<KeyValuePair<string, uint>> channelMappings, List<KeyValuePair<string, string>> groupMappings, int sessionId);
        /// <summary>
        /// configId is the found set's id when the state includes Exists.
        /// </summary>
        ConfigurationSetState Exists(string identifier, int sessionId, out int configId);
        ConfigurationSet FindById(int id);
        ConfigurationSet FindByIdentifier(string identifier);
        Dictionary<string, ConfigurationSet> FindByIdentifiers(List<string> identifiers);
        void Delete(string identifier);
        /// <summary>
        /// Returns the number of sets purged.
        /// </summary>
        int Purge();
    }
}
