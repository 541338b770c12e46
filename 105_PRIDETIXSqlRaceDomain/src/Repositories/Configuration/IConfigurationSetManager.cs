/*
 * Declares the configuration set manager, which works through connection strings or
 * ConnectionInformationBase. Fast configuration sets are added with attributes and data, fetched
 * by hash, checked for existence and upgraded on an existing set id. Ordinary sets are created,
 * deleted, checked and purged. The Create overloads differ in whether they take a session key, and
 * take commit and transient flags as optional arguments.
 */
using System.Transactions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using SELNEVO.Core;
using SELNEVO.Configuration;
using SELNEVO.FFC.Configuration.Format;

namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration
{
    /// <summary>
    /// Repository for configuration sets
    /// </summary>
    internal interface IConfigurationSetManager
    {
        bool SupportsFastConfiguration(ConnectionInformationBase connectionInformation);
        int AddFastConfigurationSet(ConnectionInformationBase connectionInformation, string identifier, string description, uint ownerId, FastConfigurationSetAttributes fastConfigAttributes, byte[] fastConfigData, out bool created);
        byte[] GetFastConfiguration(ConnectionInformationBase connectionInformation, string hash);
        /// <summary>
        /// This overload also outputs the FastConfigurationSetAttributes, while the shorter Exists
        /// overload returns only a bool.
        /// </summary>
        bool Exists(ConnectionInformationBase connectionInformation, string identifier, out FastConfigurationSetAttributes fastConfigAttributes);
        void UpgradeConfigurationSet(ConnectionInformationBase connectionInformation, int configurationSetId, string fastConfigurationHash);

        /// <summary>
        /// This can be used to set the default session id which will be used to create a configuration set
        /// </summary>
        int SessionId { get; set; }
        ConfigurationSet Create(SessionKey sessionKey, string connectionString, string identifier, string description, bool commitToDatabase = true, bool transient = false);
        ConfigurationSet Create(SessionKey sessionKey, ConnectionInformationBase connectionInformation, string identifier, string description, bool commitToDatabase = true, bool transient = false);

        /// <summary>
        /// Creates a configuration set using the default session id
        /// </summary>
        ConfigurationSet Create(string connectionString, string identifier, bool commitToDatabase = true);
        ConfigurationSet Create(ConnectionInformationBase connectionInformation, string identifier, bool commitToDatabsae = true);
        /// <summary>
        /// Delete accepts a connection string or connection information, while Purge takes only a
        /// connection string and returns an int.
        /// </summary>
        void Delete(string connectionString, string identifier);
        void Delete(ConnectionInformationBase connectionInformation, string identifier);
        bool Exists(ConnectionInformationBase connectionInformation, string identifier);
        int Purge(string connectionString);
    }
}
