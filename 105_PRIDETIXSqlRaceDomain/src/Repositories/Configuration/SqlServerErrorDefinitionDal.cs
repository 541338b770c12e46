using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration
{
    /// <summary>
    /// The error definitions of a configuration set in a server database (ConfigurationSetErrorDefinition).
    /// </summary>
    internal class SqlServerErrorDefinitionDal : DataAccessBase, IConfigurationSetItemDal<ErrorDefinition>
    {
        /// <summary>
        /// One result set of the error definitions of the configuration sets in {0}.
        /// </summary>
        internal const string SelectErrorDefinitions = @"SELECT [ConfigurationSetId], [ErrorDefinitionId], [ErrorDefinitionName], [Group],
                [CurrentErrorIdentifier], [LoggedErrorIdentifier], [Text], [Bit]
            FROM [ConfigurationSetErrorDefinition] WHERE [ConfigurationSetId] IN ({0}) ORDER BY [ErrorDefinitionId]";

        public SqlServerErrorDefinitionDal(ConnectionContextBase connectionContext)
            : base(connectionContext.ConnectionString)
        {
        }

        /// <summary>
        /// Opens its own connection and transaction, and commits only after every item has been
        /// inserted.
        /// </summary>
        public void Add(int id, InsertMode insertMode, IEnumerable<ErrorDefinition> items)
        {
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                helper.OpenConnection();
                using (var transaction = helper.BeginTransaction())
                {
                    Add(id, insertMode, items, helper);
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Writes through the given helper, so the rows join the caller's transaction. Each item's
        /// Id is set to the identity of its new row.
        /// </summary>
        public void Add(int id, InsertMode insertMode, IEnumerable<ErrorDefinition> items, IDataHelper dataHelper)
        {
            foreach (var errorDefinition in items)
            {
                // Clears the previous item's parameters, so each insert carries only this item's
                // values.
                dataHelper.Reset();
                dataHelper.AddParameter("pConfigurationSetId", ParameterDirection.Input, DbType.Int32, id);
                dataHelper.AddParameter("pName", ParameterDirection.Input, DbType.String, (object)errorDefinition.ErrorDefinitionName ?? DBNull.Value);
                // Group is stored as an empty string rather than NULL because ReadErrorDefinition
                // reads it with GetString and no null check.
                dataHelper.AddParameter("pGroup", ParameterDirection.Input, DbType.String, errorDefinition.Group ?? string.Empty);
                dataHelper.AddParameter("pCurrent", ParameterDirection.Input, DbType.String, (object)errorDefinition.CurrentErrorIdentifier ?? DBNull.Value);
                dataHelper.AddParameter("pLogged", ParameterDirection.Input, DbType.String, (object)errorDefinition.LoggedErrorIdentifier ?? DBNull.Value);
                dataHelper.AddParameter("pText", ParameterDirection.Input, DbType.String, (object)errorDefinition.Text ?? DBNull.Value);
                dataHelper.AddParameter("pBit", ParameterDirection.Input, DbType.Int16, (short)errorDefinition.Bit);
                // The identity is cast to bigint in SQL, so the scalar is a boxed long. It must be
                // unboxed as long before narrowing to int.
                errorDefinition.Id = (int)(long)dataHelper.ExecuteScalar(@"INSERT INTO [ConfigurationSetErrorDefinition]
                        ([ConfigurationSetId], [ErrorDefinitionName], [Group], [CurrentErrorIdentifier], [LoggedErrorIdentifier], [Text], [Bit])
                    VALUES (@pConfigurationSetId, @pName, @pGroup, @pCurrent, @pLogged, @pText, @pBit);
                    SELECT CAST(SCOPE_IDENTITY() AS bigint);", CommandType.Text);
            }
        }

        public List<ErrorDefinition> GetItems(int id)
        {
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                helper.AddParameter("pConfigurationSetId", ParameterDirection.Input, DbType.Int32, id);
                // {0} becomes the single parameter name, giving "IN (@pConfigurationSetId)".
                using (var reader = helper.ExecuteDataReader(string.Format(SelectErrorDefinitions, "@pConfigurationSetId"), CommandType.Text))
                {
                    return ReadItems(reader, null);
                }
            }
        }

        /// <summary>
        /// Reads a result set shaped as SelectErrorDefinitions.
        /// </summary>
        public List<ErrorDefinition> ReadItems(DbDataReader reader, Version dbVersion)
        {
            var errorDefinitions = new List<ErrorDefinition>();
            while (reader.Read())
            {
                errorDefinitions.Add(ReadErrorDefinition(reader));
            }

            return errorDefinitions;
        }

        /// <summary>
        /// Ordinals follow SelectErrorDefinitions. Ordinal 0 (ConfigurationSetId) is not read, and
        /// the stored Bit, an Int16, is narrowed to byte.
        /// </summary>
        internal static ErrorDefinition ReadErrorDefinition(DbDataReader reader)
        {
            return new ErrorDefinition(reader.IsDBNull(2) ? null : reader.GetString(2),
                                       reader.GetString(3),
                                       reader.IsDBNull(4) ? null : reader.GetString(4),
                                       reader.IsDBNull(5) ? null : reader.GetString(5),
                                       reader.IsDBNull(6) ? null : reader.GetString(6),
                                       (byte)reader.GetInt16(7))
                   {
                       Id = reader.GetInt32(1)
                   };
        }
    }
}
