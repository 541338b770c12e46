using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Repositories.Sessions;
using SELNEVO.Core;
using SELNEVO.FFC.Configuration.Format;

namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration
{
    /// <summary>
    /// The configuration sets of a database: a set and all its items are written in one
    /// transaction, and read back whole. Sets are found by identifier; the identifier to id lookup
    /// is the local file's.
    /// </summary>
    internal class ConfigurationSetManagerRepository : IConfigurationSetManagerRepository
    {
        private readonly ConnectionContextBase connectionContext;

        public ConfigurationSetManagerRepository(ConnectionContextBase connectionContext)
        {
            this.connectionContext = connectionContext;
        }

        public bool SupportsFastConfiguration => SetDal().SupportsFastConfiguration;

        /// <summary>
        /// Stores the fast configuration and a set built from it, unless a set with the identifier
        /// is stored already; returns the set's id.
        /// </summary>
        public int AddFastConfigurationSet(string identifier, string description, uint ownerId, string minimumVersionToRead, FastConfigurationSetAttributes fastConfigAttributes, byte[] fastConfigData, out bool created)
        {
            var existingId = FindId(identifier);
            if (existingId.HasValue)
            {
                created = false;
                return existingId.Value;
            }

            int id;
            using (var helper = DataAccessFactory.CreateDatabaseDal(connectionContext.ConnectionString).GetDataHelper())
            {
                helper.OpenConnection();
                using (var transaction = helper.BeginTransaction())
                {
                    DataAccessFactory.GetInstance<IFastConfigurationDal>(connectionContext).AddFastConfiguration(fastConfigAttributes.Hash, fastConfigAttributes.Flags, fastConfigData, helper);
                    id = SetDal().Add(new ConfigurationSet(SessionKey.Empty, identifier, description, true, minimumVersionToRead) { OwnerId = ownerId }, helper);
                    transaction.Commit();
                }
            }

            SetDal().UpgradeWithFastConfiguration(id, fastConfigAttributes.Hash);
            created = true;
            return id;
        }

        public void AddFastConfiguration(string hash, FastConfigFlags flags, byte[] data)
        {
            using (var helper = DataAccessFactory.CreateDatabaseDal(connectionContext.ConnectionString).GetDataHelper())
            {
                DataAccessFactory.GetInstance<IFastConfigurationDal>(connectionContext).AddFastConfiguration(hash, flags, data, helper);
            }
        }

        public byte[] GetFastConfiguration(string hash)
        {
            return DataAccessFactory.GetInstance<IFastConfigurationDal>(connectionContext).GetFastConfiguration(hash);
        }

        /// <summary>
        /// The attributes are those of the fast configuration the set was built from, null when it
        /// was not built from one.
        /// </summary>
        public bool Exists(string identifier, out FastConfigurationSetAttributes fastConfigAttributes)
        {
            fastConfigAttributes = null;
            if (!FindId(identifier).HasValue)
            {
                return false;
            }

            fastConfigAttributes = LocalSetDal().FindFastConfiguration(identifier);
            return true;
        }

        public void UpgradeConfigurationSet(int configurationSetId, string fastConfigurationHash)
        {
            SetDal().UpgradeWithFastConfiguration(configurationSetId, fastConfigurationHash);
        }

        /// <summary>
        /// Stores the set with its conversions, groups, channels, parameters and event and error
        /// definitions in one transaction, unless a set with the identifier is stored already, and
        /// links it to the session (when given) with the set's channel offset.
        /// </summary>
        public void AddConfiguration(ConfigurationSet configurationSet, List<KeyValuePair<string, uint>> channelMappings, List<KeyValuePair<string, string>> groupMappings, int sessionId)
        {
            var existingId = FindId(configurationSet.Identifier);
            using (var helper = DataAccessFactory.CreateDatabaseDal(connectionContext.ConnectionString).GetDataHelper())
            {
                helper.OpenConnection();
                using (var transaction = helper.BeginTransaction())
                {
                    var id = existingId ?? AddItems(configurationSet, channelMappings, groupMappings, helper);
                    if (sessionId > 0)
                    {
                        DataAccessFactory.GetInstance<ISessionConfigurationSetDal>(connectionContext)
                            .AddConfigurationSetForSession(sessionId, new KeyValuePair<int, uint>(id, configurationSet.ChannelOffset), helper);
                    }

                    transaction.Commit();
                }
            }
        }

        public ConfigurationSetState Exists(string identifier, int sessionId, out int configId)
        {
            var id = FindId(identifier);
            configId = id ?? 0;
            return id.HasValue ? ConfigurationSetState.Exists : ConfigurationSetState.NoDatabaseRecord;
        }

        public ConfigurationSet FindById(int id)
        {
            var configurationSet = SetDal().FindById(id);
            return configurationSet == null ? null : LoadItems(configurationSet, id);
        }

        public ConfigurationSet FindByIdentifier(string identifier)
        {
            var configurationSet = SetDal().FindByIdentifier(identifier);
            return configurationSet == null ? null : LoadItems(configurationSet, FindId(identifier).Value);
        }

        public Dictionary<string, ConfigurationSet> FindByIdentifiers(List<string> identifiers)
        {
            return SetDal().FindByIdentifiers(identifiers)
                           .ToDictionary(x => x.Key, x => LoadItems(x.Value, FindId(x.Key).Value));
        }

        public void Delete(string identifier)
        {
            SetDal().Delete(identifier);
        }

        public int Purge()
        {
            return SetDal().Purge();
        }

        private int AddItems(ConfigurationSet configurationSet, List<KeyValuePair<string, uint>> channelMappings, List<KeyValuePair<string, string>> groupMappings, Infrastructure.DataAccess.IDataHelper helper)
        {
            var id = SetDal().Add(configurationSet, helper);
            DataAccessFactory.GetInstance<IConfigurationSetItemDal<ConversionBase>>(connectionContext).Add(id, InsertMode.BulkInsert, configurationSet.Conversions, helper);
            DataAccessFactory.GetInstance<IGroupDal>(connectionContext).Add(id, configurationSet.ApplicationGroups, helper);
            var parameterDal = DataAccessFactory.GetInstance<IParameterDal>(connectionContext);
            parameterDal.AddChannels(id, InsertMode.BulkInsert, configurationSet.Channels, helper);
            parameterDal.AddParameters(id, InsertMode.BulkInsert, configurationSet.Parameters, channelMappings, groupMappings, helper);
            DataAccessFactory.GetInstance<IConfigurationSetItemDal<EventDefinition>>(connectionContext).Add(id, InsertMode.BulkInsert, configurationSet.EventDefinitions, helper);
            DataAccessFactory.GetInstance<IConfigurationSetItemDal<ErrorDefinition>>(connectionContext).Add(id, InsertMode.BulkInsert, configurationSet.ErrorDefinitions, helper);
            return id;
        }

        /// <summary>
        /// Adds the stored items of the set to the set read from its row.
        /// </summary>
        private ConfigurationSet LoadItems(ConfigurationSet configurationSet, int id)
        {
            DataAccessFactory.GetInstance<IConfigurationSetChildItemsDal>(connectionContext).GetAllItems(
                id, connectionContext.DatabaseVersion, true,
                out var conversions, out var eventDefinitions, out var errorDefinitions, out var applicationGroups,
                out var parameters, out var allParameterGroups, out var channels);
            configurationSet.AddConversions(conversions);
            configurationSet.AddGroups(applicationGroups);
            configurationSet.AddParameterGroups(allParameterGroups);
            configurationSet.AddChannels(channels.Values);
            configurationSet.AddParameters(parameters);
            configurationSet.AddEventDefinitions(eventDefinitions);
            configurationSet.AddErrorDefinitions(errorDefinitions);
            // The set is read as new so that its items can be added; it is then closed like any
            // committed set (no persistence is attached to a set read back).
            configurationSet.Commit(null);
            return configurationSet;
        }

        private int? FindId(string identifier)
        {
            return LocalSetDal().FindId(identifier);
        }

        private IConfigurationSetDal SetDal()
        {
            return DataAccessFactory.GetInstance<IConfigurationSetDal>(connectionContext);
        }

        private SqliteConfigurationSetDal LocalSetDal()
        {
            return SetDal() as SqliteConfigurationSetDal
                   ?? throw new NotSupportedException("Configuration sets are looked up by identifier in local files only.");
        }
    }
}
