/*
 * Stores, deletes and reads event definitions through stored procedures, opening a new DataHelper
 * for each call. Add stages definitions and their conversions in two table-valued parameters and
 * sends them in batches. GetItems rebuilds each definition from a result with one row per
 * conversion name.
 */
namespace PRIDETIX.SqlRace.Domain.Repositories.Events
{
    using System.Collections.Generic;
    using System.Data;

    using PRIDETIX.SqlRace.Domain.Enumerators;
    using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

    internal class EventDefinitionDal : DataAccessBase, IEventDefinitionDal
    {
        /// <summary>
        /// Row count at which both staging tables are sent and cleared; it is also passed to each
        /// table's constructor.
        /// </summary>
        internal const int DefaultBatchSize = 500;

        public EventDefinitionDal(ConnectionContextBase connectionString) : base(connectionString.ConnectionString)
        {
        }

        public void Add(IEnumerable<EventDefinition> eventDefinitions)
        {
            var eventDefinitionTable = new EventDefinitionTable(DefaultBatchSize);
            var eventDefinitionConversionTable = new EventDefinitionConversionTable(DefaultBatchSize);

            foreach (var eventDefinition in eventDefinitions)
            {
                eventDefinitionTable.Add(eventDefinition);
                eventDefinitionConversionTable.Add(eventDefinition);

                // Either table reaching the limit flushes both. A definition and its conversion
                // rows therefore always go in the same call.
                if (eventDefinitionTable.Rows.Count >= DefaultBatchSize || eventDefinitionConversionTable.Rows.Count >= DefaultBatchSize)
                {
                    AddBatch(eventDefinitionTable, eventDefinitionConversionTable);

                    // Clearing lets the same tables be reused for the next batch.
                    eventDefinitionTable.Rows.Clear();
                    eventDefinitionConversionTable.Rows.Clear();
                }
            }

            // Sends the remainder; with no input, nothing is sent.
            if (eventDefinitionTable.Rows.Count > 0 || eventDefinitionConversionTable.Rows.Count > 0)
            {
                AddBatch(eventDefinitionTable, eventDefinitionConversionTable);
            }

            eventDefinitionTable.Dispose();
            eventDefinitionConversionTable.Dispose();
        }

        private void AddBatch(EventDefinitionTable eventDefinitionTable, EventDefinitionConversionTable eventDefinitionConversionTable)
        {
            using (var dataHelper = new DataHelper(ConnectionString))
            {
                // Structured parameters send each table as a table-valued parameter, so a whole
                // batch goes in one call.
                dataHelper.AddParameter("@pEventDefinitionTable", ParameterDirection.Input, SqlDbType.Structured, eventDefinitionTable);
                dataHelper.AddParameter("@pEventDefinitionConversionTable", ParameterDirection.Input, SqlDbType.Structured, eventDefinitionConversionTable);

                // Allows 300 seconds for each batch.
                dataHelper.CommandTimeout = 300;

                dataHelper.ExecuteNonQuery("prc_EventDefinitionBulkInsert");
            }
        }

        /// <summary>
        /// Only the definition's database Id is sent.
        /// </summary>
        public void Delete(EventDefinition eventDefinition)
        {
            using (var dataHelper = new DataHelper(ConnectionString))
            {
                dataHelper.AddParameter("pEventDefinitionId", ParameterDirection.Input, SqlDbType.Int, eventDefinition.Id);

                dataHelper.ExecuteNonQuery("prc_EventDefinitionDelete");
            }
        }

        /// <summary>
        /// Returns one session's definitions in the order the procedure returns them. An empty
        /// result gives an empty list.
        /// </summary>
        public IList<EventDefinition> GetItems(int sessionId)
        {
            IList<EventDefinition> eventDefinitions = new List<EventDefinition>();

            using (var dataHelper = new DataHelper(ConnectionString))
            {
                dataHelper.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, sessionId);

                using (var reader = dataHelper.ExecuteDataReader("prc_EventDefinitionBySessionGet"))
                {
                    // Column ordinals are looked up once, before any row is read.
                    var eventDefinitionIdOrdinal = reader.GetOrdinal("EventDefinitionId");
                    var conversionNameOrdinal = reader.GetOrdinal("ConversionName");
                    var sessionIdOrdinal = reader.GetOrdinal("SessionId");
                    var eventDefinitionKeyOrdinal = reader.GetOrdinal("EventDefinitionKey");
                    var descriptionOrdinal = reader.GetOrdinal("Description");
                    var priorityOrdinal = reader.GetOrdinal("Priority");
                    var groupNameOrdinal = reader.GetOrdinal("GroupName");

                    EventDefinition currentEventDefinition = null;

                    while (reader.Read())
                    {
                        // Rows for one definition must come back together, because a new object
                        // starts whenever the key differs from the current definition's
                        // EventDefinitionId. For example, keys 7, 7, 9 with names a, b, c give two
                        // definitions: the first holds a and b, the second holds c.
                        var definitionKey = (int)reader[eventDefinitionKeyOrdinal];

                        if (currentEventDefinition == null || currentEventDefinition.EventDefinitionId != definitionKey)
                        {
                            // Priority is read as a short and converted to the enum through
                            // NumToEnum.
                            var eventDefinition = new EventDefinition(definitionKey, (string)reader[descriptionOrdinal], NumToEnum<PRIDETIX.SqlRace.Enumerators.EventPriorityType>((short)reader[priorityOrdinal]))
                                                  {
                                                      Id = (int)reader[eventDefinitionIdOrdinal],
                                                      SessionId = (int)reader[sessionIdOrdinal],
                                                  };

                            // A null GroupName leaves the property unset.
                            if (!reader.IsDBNull(groupNameOrdinal))
                            {
                                eventDefinition.GroupName = reader[groupNameOrdinal].ToString();
                            }

                            eventDefinitions.Add(eventDefinition);
                            currentEventDefinition = eventDefinition;
                        }

                        // Every row, including the first row of a definition, adds its conversion
                        // name.
                        currentEventDefinition.ConversionFunctionNames.Add(reader[conversionNameOrdinal].ToString());
                    }
                }
            }

            return eventDefinitions;
        }
    }
}
