/*
 * Stores and loads error definitions for a session through SQL Server stored procedures, opening a
 * new DataHelper for each call. A single definition is inserted with an output parameter whose id
 * is written back to the item, while many definitions are copied into an in-memory DataTable and
 * sent in one call as a structured parameter. Reading by session builds ErrorDefinition objects
 * row by row, and deleting goes by the stored Id, so an item must have been added or read first
 * for its Id to be set.
 */
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace PRIDETIX.SqlRace.Domain.Repositories.Errors
{
    internal class ErrorDefinitionDal : DataAccessBase, IErrorDefinitionDal
    {
        public ErrorDefinitionDal(ConnectionContextBase connectionContext)
            : base(connectionContext.ConnectionString)
        {
        }

        /// <summary>
        /// Add an error definition to the database.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int Add(ErrorDefinition item)
        {
            using (DataHelper dh = new DataHelper(ConnectionString))
            {
                dh.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, item.SessionId);
                dh.AddParameter("pErrorDefinitionName", ParameterDirection.Input, SqlDbType.NVarChar, item.ErrorDefinitionName);
                dh.AddParameter("pGroup", ParameterDirection.Input, SqlDbType.NVarChar, item.Group);
                dh.AddParameter("pCurrentErrorIdentifier", ParameterDirection.Input, SqlDbType.NVarChar, item.CurrentErrorIdentifier);
                dh.AddParameter("pLoggedErrorIdentifier", ParameterDirection.Input, SqlDbType.NVarChar, item.LoggedErrorIdentifier);
                dh.AddParameter("pText", ParameterDirection.Input, SqlDbType.NVarChar, item.Text);
                dh.AddParameter("pBit", ParameterDirection.Input, SqlDbType.TinyInt, item.Bit);
                // This output parameter receives the id the procedure assigns; its Value is read
                // only after ExecuteNonQuery returns.
                var newIdParam = dh.AddParameter("pErrorDefinitionId", ParameterDirection.Output, SqlDbType.Int, 32);

                dh.ExecuteNonQuery("prc_ErrorDefinitionInsert");

                // The new id is stored on the item as well as returned, so later calls such as
                // Delete can use it.
                item.Id = (int)newIdParam.Value;
                return item.Id;
            }
        }

        public void Add(IEnumerable<ErrorDefinition> errorDefinitions)
        {
            using (DataTable errorDefinitionsTable = new DataTable("ErrorDefinition"))
            {
                // The column order here sets the layout of the structured parameter; Rows.Add
                // below fills values by position, so both lists must stay in the same order.
                errorDefinitionsTable.AddColumns(
                new List<ColumnNameType>
                {
                    new ColumnNameType { Name = "SessionId", Type = typeof(int).ToString() },
                    new ColumnNameType { Name = "ErrorDefinitionName", Type = typeof(string).ToString() },
                    new ColumnNameType { Name = "Group", Type = typeof(string).ToString() },
                    new ColumnNameType { Name = "CurrentErrorIdentifier", Type = typeof(string).ToString() },
                    new ColumnNameType { Name = "LoggedErrorIdentifier", Type = typeof(string).ToString() },
                    new ColumnNameType { Name = "Text", Type = typeof(string).ToString() },
                    new ColumnNameType { Name = "Bit", Type = typeof(byte).ToString() }
                });

                foreach (ErrorDefinition item in errorDefinitions)
                {
                    // One row per definition; an empty sequence still sends an empty table to the
                    // bulk procedure.
                    errorDefinitionsTable.Rows.Add(item.SessionId, item.ErrorDefinitionName, item.Group, item.CurrentErrorIdentifier, item.LoggedErrorIdentifier, item.Text, item.Bit);
                }

                using (DataHelper dh = new DataHelper(ConnectionString))
                {
                    // A timeout of 300 is set only on the bulk call, which sends the whole table
                    // at once.
                    dh.CommandTimeout = 300;
                    dh.AddParameter("@pErrorDefinitionTable", System.Data.ParameterDirection.Input, System.Data.SqlDbType.Structured, errorDefinitionsTable);
                    dh.ExecuteNonQuery("prc_ErrorDefinitionBulkInsert");
                }
            }
        }


        public void Delete(ErrorDefinition item)
        {
            using (DataHelper dh = new DataHelper(ConnectionString))
            {
                // Only Id is sent, so the item must carry the id assigned by Add or read by
                // GetItems.
                dh.AddParameter("pErrorDefinitionId", ParameterDirection.Input, SqlDbType.Int, item.Id);

                dh.ExecuteNonQuery("prc_ErrorDefinitionDelete");
            }
        }
        public IList<ErrorDefinition> GetItems(int sessionId)
        {
            using (DataHelper dataHelper = new DataHelper(ConnectionString))
            {
                List<ErrorDefinition> eventDefinitions = new List<ErrorDefinition>();

                dataHelper.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, sessionId);

                using (DbDataReader reader = dataHelper.ExecuteDataReader("prc_ErrorDefinitionBySessionGet"))
                {
                    // Ordinals are looked up once before the loop and reused for every row.
                    int errorDefinitionIdIndex = reader.GetOrdinal("ErrorDefinitionId");
                    int sessionIdIndex = reader.GetOrdinal("SessionId");
                    int errorDefinitionNameIndex = reader.GetOrdinal("ErrorDefinitionName");
                    int groupIndex = reader.GetOrdinal("Group");
                    int currentErrorIdentifierIndex = reader.GetOrdinal("CurrentErrorIdentifier");
                    int loggedErrorIdentifierIndex = reader.GetOrdinal("LoggedErrorIdentifier");
                    int textIndex = reader.GetOrdinal("Text");
                    int bitIndex = reader.GetOrdinal("Bit");

                    while (reader.Read())
                    {
                        // Each column is cast directly, so a NULL in any of these columns raises
                        // InvalidCastException instead of giving a null field, and Bit must come
                        // back as a byte to unbox.
                        ErrorDefinition item = new ErrorDefinition((string)reader[errorDefinitionNameIndex], (string)reader[groupIndex], (string)reader[currentErrorIdentifierIndex], (string)reader[loggedErrorIdentifierIndex], (string)reader[textIndex], (byte)reader[bitIndex])
                        {
                            Id = (int)reader[errorDefinitionIdIndex],
                            SessionId = (int)reader[sessionIdIndex]
                        };
                        eventDefinitions.Add(item);
                    }
                }

                // A session with no definitions yields an empty list, not null.
                return eventDefinitions;
            }
        }
    }
}
