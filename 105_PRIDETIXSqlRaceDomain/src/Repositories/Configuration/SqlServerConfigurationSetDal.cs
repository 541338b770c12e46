using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration
{
    /// <summary>
    /// The configuration set rows of a server database (ConfigurationSet table). Its items are written
    /// and read by the item data accesses; Delete and Purge remove them with the set. Schemas before
    /// 1.53 hold no fast configurations.
    /// </summary>
    internal class SqlServerConfigurationSetDal : DataAccessBase, IConfigurationSetDal
    {
        private const string SelectSets = @"SELECT [ConfigurationSetId], [ConfigurationSetIdentifier], [ConfigurationSetDescription],
                [MinimumDBVersionToRead], [OwnerId]
            FROM [ConfigurationSet]";

        /// <summary>
        /// Deletes the rows of the configuration sets whose ids the subquery {0} yields, children
        /// first.
        /// </summary>
        private static readonly string[] DeleteSetRows =
        {
            "DELETE FROM [ConfigurationSetParameterGroupParameter] WHERE [ParameterId] IN (SELECT [ParameterId] FROM [ConfigurationSetParameter] WHERE [ConfigurationSetId] IN ({0}))",
            "DELETE FROM [ConfigurationSetParameterGroup] WHERE [ApplicationGroupId] IN (SELECT [ApplicationGroupId] FROM [ConfigurationSetApplicationGroup] WHERE [ConfigurationSetId] IN ({0}))",
            "DELETE FROM [ConfigurationSetEventDefinitionConversion] WHERE [EventDefinitionId] IN (SELECT [EventDefinitionId] FROM [ConfigurationSetEventDefinition] WHERE [ConfigurationSetId] IN ({0}))",
            "DELETE FROM [ConfigurationSetChannelParameter] WHERE [ConfigurationSetId] IN ({0})",
            "DELETE FROM [ConfigurationSetParameter] WHERE [ConfigurationSetId] IN ({0})",
            "DELETE FROM [ConfigurationSetChannel] WHERE [ConfigurationSetId] IN ({0})",
            "DELETE FROM [ConfigurationSetApplicationGroup] WHERE [ConfigurationSetId] IN ({0})",
            "DELETE FROM [ConfigurationSetEventDefinition] WHERE [ConfigurationSetId] IN ({0})",
            "DELETE FROM [ConfigurationSetErrorDefinition] WHERE [ConfigurationSetId] IN ({0})",
            "DELETE FROM [ConfigurationSetRationalConversion] WHERE [ConfigurationSetId] IN ({0})",
            "DELETE FROM [ConfigurationSetFormulaConversion] WHERE [ConfigurationSetId] IN ({0})",
            "DELETE FROM [ConfigurationSetTableConversion] WHERE [ConfigurationSetId] IN ({0})",
            "DELETE FROM [ConfigurationSetTextConversion] WHERE [ConfigurationSetId] IN ({0})",
            "DELETE FROM [ConfigurationSet] WHERE [ConfigurationSetId] IN ({0})"
        };

        public SqlServerConfigurationSetDal(ConnectionContextBase connectionContext)
            : base(connectionContext.ConnectionString)
        {
        }

        /// <summary>
        /// Virtual so that a data access for a schema with fast configurations can override it;
        /// FindFastConfiguration queries only when it is true.
        /// </summary>
        public virtual bool SupportsFastConfiguration => false;

        public virtual void UpgradeWithFastConfiguration(int id, string hash)
        {
            throw new NotSupportedException("The database schema holds no fast configurations.");
        }

        /// <summary>
        /// Writes through the given helper and returns the new configuration set id.
        /// </summary>
        public int Add(ConfigurationSet item, IDataHelper dataHelpr)
        {
            dataHelpr.Reset();
            dataHelpr.AddParameter("pIdentifier", ParameterDirection.Input, DbType.String, item.Identifier);
            dataHelpr.AddParameter("pDescription", ParameterDirection.Input, DbType.String, (object)item.Description ?? DBNull.Value);
            dataHelpr.AddParameter("pAppVersion", ParameterDirection.Input, DbType.String, VersionInformation.GetProductVersion());
            // A null minimum version is stored as an empty string, because ReadSets reads column 3
            // with GetString.
            dataHelpr.AddParameter("pMinimumVersion", ParameterDirection.Input, DbType.String, item.MinimumVersionToRead ?? string.Empty);
            dataHelpr.AddParameter("pOwnerId", ParameterDirection.Input, DbType.Int64, (long)item.OwnerId);
            // Every set is written with IsValid 1. The scalar is a boxed bigint, so it is unboxed
            // as long before it is narrowed to int.
            return (int)(long)dataHelpr.ExecuteScalar(@"INSERT INTO [ConfigurationSet]
                    ([ConfigurationSetIdentifier], [ConfigurationSetDescription], [AppVersionUsedToCreate], [MinimumDBVersionToRead], [IsValid], [OwnerId])
                VALUES (@pIdentifier, @pDescription, @pAppVersion, @pMinimumVersion, 1, @pOwnerId);
                SELECT CAST(SCOPE_IDENTITY() AS bigint);", CommandType.Text);
        }

        public ConfigurationSet FindById(int id)
        {
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                helper.AddParameter("pId", ParameterDirection.Input, DbType.Int32, id);
                using (var reader = helper.ExecuteDataReader(SelectSets + " WHERE [ConfigurationSetId] = @pId", CommandType.Text))
                {
                    // Null when no row matches the id.
                    return ReadSets(reader).Values.FirstOrDefault();
                }
            }
        }

        public ConfigurationSet FindByIdentifier(string identifier)
        {
            return FindByIdentifiers(new List<string> { identifier }).Values.FirstOrDefault();
        }

        /// <summary>
        /// Keyed by identifier; identifiers with no stored set are left out.
        /// </summary>
        public Dictionary<string, ConfigurationSet> FindByIdentifiers(List<string> identifier)
        {
            // An empty IN list is not valid SQL, so no query is sent.
            if (identifier.Count == 0)
            {
                return new Dictionary<string, ConfigurationSet>();
            }

            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                var names = new List<string>();
                foreach (var value in identifier)
                {
                    // Names run @pIdentifier0, @pIdentifier1 and so on. Each value goes in its own
                    // parameter and never into the text. AddParameter takes the name without the
                    // '@'.
                    names.Add("@pIdentifier" + names.Count);
                    helper.AddParameter(names[names.Count - 1].Substring(1), ParameterDirection.Input, DbType.String, value);
                }

                using (var reader = helper.ExecuteDataReader(SelectSets + " WHERE [ConfigurationSetIdentifier] IN (" + string.Join(", ", names) + ")", CommandType.Text))
                {
                    // Repeated identifiers give a single entry.
                    return ReadSets(reader);
                }
            }
        }

        /// <summary>
        /// The id of the configuration set with the identifier, or null when none is stored.
        /// </summary>
        internal int? FindId(string identifier)
        {
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                helper.AddParameter("pIdentifier", ParameterDirection.Input, DbType.String, identifier);
                var id = helper.ExecuteScalar("SELECT [ConfigurationSetId] FROM [ConfigurationSet] WHERE [ConfigurationSetIdentifier] = @pIdentifier", CommandType.Text);
                // ExecuteScalar gives null when no row matches and DBNull when the column is NULL;
                // both mean no id.
                return id == null || id is DBNull ? null : Convert.ToInt32(id);
            }
        }

        /// <summary>
        /// The fast configuration a stored set was built from, or null when it was not built from
        /// one.
        /// </summary>
        internal FastConfigurationSetAttributes FindFastConfiguration(string identifier)
        {
            // Checked first, so the query runs only where SupportsFastConfiguration is true.
            if (!SupportsFastConfiguration)
            {
                return null;
            }

            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                helper.AddParameter("pIdentifier", ParameterDirection.Input, DbType.String, identifier);
                using (var reader = helper.ExecuteDataReader(@"SELECT f.[FastConfigurationHash], f.[FastConfigurationFlags]
                    FROM [ConfigurationSet] c INNER JOIN [FastConfiguration] f ON f.[FastConfigurationHash] = c.[FastConfigurationHash]
                    WHERE c.[ConfigurationSetIdentifier] = @pIdentifier", CommandType.Text))
                {
                    // Only the first matching row is read; the flags are stored as a bigint and
                    // cast to the flags type.
                    return reader.Read()
                        ? new FastConfigurationSetAttributes(reader.GetString(0), (SELNEVO.FFC.Configuration.Format.FastConfigFlags)reader.GetInt64(1))
                        : null;
                }
            }
        }

        /// <summary>
        /// Deletes the set with its items; returns the number of sets deleted.
        /// </summary>
        public int Delete(string identifier)
        {
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                helper.AddParameter("pIdentifier", ParameterDirection.Input, DbType.String, identifier);
                return DeleteSets(helper, "SELECT [ConfigurationSetId] FROM [ConfigurationSet] WHERE [ConfigurationSetIdentifier] = @pIdentifier");
            }
        }

        /// <summary>
        /// Deletes the sets no session uses; returns the number of sets deleted.
        /// </summary>
        public int Purge()
        {
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                // Removes the sets that no SessionConfigurationSet row refers to.
                return DeleteSets(helper, "SELECT [ConfigurationSetId] FROM [ConfigurationSet] WHERE [ConfigurationSetId] NOT IN (SELECT [ConfigurationSetId] FROM [SessionConfigurationSet])");
            }
        }

        private static int DeleteSets(SqlServerDataHelper helper, string setIds)
        {
            // The transaction needs an open connection.
            helper.OpenConnection();
            using (var transaction = helper.BeginTransaction())
            {
                var count = 0;
                // Children go first. The first three statements find their rows through
                // ConfigurationSetParameter, ConfigurationSetApplicationGroup and
                // ConfigurationSetEventDefinition, which later statements delete, so moving them
                // down would leave those rows behind. Each statement runs the subquery again.
                foreach (var statement in DeleteSetRows)
                {
                    // count is overwritten each time. The last statement deletes from
                    // ConfigurationSet, so the result is the number of sets deleted.
                    count = helper.ExecuteNonQuery(string.Format(statement, setIds), CommandType.Text);
                }

                // All statements commit together; nothing is committed if one throws.
                transaction.Commit();
                return count;
            }
        }

        private static Dictionary<string, ConfigurationSet> ReadSets(DbDataReader reader)
        {
            var sets = new Dictionary<string, ConfigurationSet>();
            while (reader.Read())
            {
                // Sets come back with an empty session key; a NULL description reads as empty
                // text.
                var configurationSet = new ConfigurationSet(SessionKey.Empty,
                                                            reader.GetString(1),
                                                            reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
                                                            true,
                                                            reader.GetString(3))
                                       {
                                           OwnerId = reader.IsDBNull(4) ? 0 : (uint)reader.GetInt64(4)
                                       };
                // Keyed by identifier, so a later row with the same identifier replaces an earlier
                // one.
                sets[configurationSet.Identifier] = configurationSet;
            }

            return sets;
        }
    }
}
