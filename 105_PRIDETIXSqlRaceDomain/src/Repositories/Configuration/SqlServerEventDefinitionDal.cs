using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration
{
    /// <summary>
    /// The event definitions of a configuration set in a server database: one
    /// ConfigurationSetEventDefinition row each, and one ConfigurationSetEventDefinitionConversion
    /// row per conversion function name, in order.
    /// </summary>
    internal class SqlServerEventDefinitionDal : DataAccessBase, IConfigurationSetItemDal<EventDefinition>
    {
        /// <summary>
        /// One result set: each event definition of the configuration sets in {0} with each of its
        /// conversion names in order (none when it has none).
        /// </summary>
        internal const string SelectEventDefinitions = @"SELECT e.[ConfigurationSetId], e.[EventDefinitionId], e.[EventDefinitionKey], e.[Description],
                e.[Priority], e.[GroupName], c.[ConversionName]
            FROM [ConfigurationSetEventDefinition] e
            LEFT JOIN [ConfigurationSetEventDefinitionConversion] c ON c.[EventDefinitionId] = e.[EventDefinitionId]
            WHERE e.[ConfigurationSetId] IN ({0})
            ORDER BY e.[EventDefinitionId], c.[Index]";

        public SqlServerEventDefinitionDal(ConnectionContextBase connectionContext)
            : base(connectionContext.ConnectionString)
        {
        }

        /// <summary>
        /// Opens its own connection and transaction, and commits only after every definition and
        /// its conversions are inserted.
        /// </summary>
        public void Add(int id, InsertMode insertMode, IEnumerable<EventDefinition> items)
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
        /// Each definition row is inserted before its conversion rows, which need its identity.
        /// That identity is not stored on the EventDefinition; its EventDefinitionId goes to
        /// EventDefinitionKey instead.
        /// </summary>
        public void Add(int id, InsertMode insertMode, IEnumerable<EventDefinition> items, IDataHelper dataHelper)
        {
            foreach (var eventDefinition in items)
            {
                dataHelper.Reset();
                dataHelper.AddParameter("pConfigurationSetId", ParameterDirection.Input, DbType.Int32, id);
                dataHelper.AddParameter("pKey", ParameterDirection.Input, DbType.Int32, eventDefinition.EventDefinitionId);
                dataHelper.AddParameter("pDescription", ParameterDirection.Input, DbType.String, (object)eventDefinition.Description ?? DBNull.Value);
                dataHelper.AddParameter("pPriority", ParameterDirection.Input, DbType.Int16, (short)eventDefinition.Priority);
                dataHelper.AddParameter("pGroupName", ParameterDirection.Input, DbType.String, (object)eventDefinition.GroupName ?? DBNull.Value);
                // Kept as long because the conversion rows take it as Int64.
                var eventDefinitionId = (long)dataHelper.ExecuteScalar(@"INSERT INTO [ConfigurationSetEventDefinition]
                        ([EventDefinitionKey], [ConfigurationSetId], [Description], [Priority], [GroupName])
                    VALUES (@pKey, @pConfigurationSetId, @pDescription, @pPriority, @pGroupName);
                    SELECT CAST(SCOPE_IDENTITY() AS bigint);", CommandType.Text);

                // Restarts at 0 for each definition, so the Index values 0, 1, 2... make ORDER BY
                // c.[Index] return the names in list order.
                var index = 0;
                // A null list inserts no conversion rows.
                foreach (var conversionName in eventDefinition.ConversionFunctionNames ?? Enumerable.Empty<string>())
                {
                    dataHelper.Reset();
                    dataHelper.AddParameter("pEventDefinitionId", ParameterDirection.Input, DbType.Int64, eventDefinitionId);
                    dataHelper.AddParameter("pConversionName", ParameterDirection.Input, DbType.String, conversionName);
                    dataHelper.AddParameter("pIndex", ParameterDirection.Input, DbType.Int32, index++);
                    dataHelper.ExecuteNonQuery(@"INSERT INTO [ConfigurationSetEventDefinitionConversion] ([EventDefinitionId], [ConversionName], [Index])
                        VALUES (@pEventDefinitionId, @pConversionName, @pIndex)", CommandType.Text);
                }
            }
        }

        public List<EventDefinition> GetItems(int id)
        {
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                helper.AddParameter("pConfigurationSetId", ParameterDirection.Input, DbType.Int32, id);
                using (var reader = helper.ExecuteDataReader(string.Format(SelectEventDefinitions, "@pConfigurationSetId"), CommandType.Text))
                {
                    return ReadItems(reader, null);
                }
            }
        }

        /// <summary>
        /// Reads a result set shaped as SelectEventDefinitions; consecutive rows of one definition
        /// add its conversion names.
        /// </summary>
        public List<EventDefinition> ReadItems(DbDataReader reader, Version dbVersion)
        {
            var eventDefinitions = new List<EventDefinition>();
            // The -1 only seeds the comparison; the null check starts the first definition
            // whatever its id.
            long currentId = -1;
            EventDefinition current = null;
            while (reader.Read())
            {
                // Relies on ORDER BY EventDefinitionId. The rows of one definition must be
                // consecutive, or it would be split into two objects.
                if (current == null || reader.GetInt64(1) != currentId)
                {
                    currentId = reader.GetInt64(1);
                    current = new EventDefinition(reader.GetInt32(2),
                                                  reader.IsDBNull(3) ? string.Empty : reader.GetString(3),
                                                  (global::PRIDETIX.SqlRace.Enumerators.EventPriorityType)reader.GetInt16(4));
                    if (!reader.IsDBNull(5))
                    {
                        current.GroupName = reader.GetString(5);
                    }

                    eventDefinitions.Add(current);
                }

                // The LEFT JOIN gives a definition without conversions one row with a NULL name,
                // so it is added with no names.
                if (!reader.IsDBNull(6))
                {
                    current.ConversionFunctionNames.Add(reader.GetString(6));
                }
            }

            return eventDefinitions;
        }
    }
}
