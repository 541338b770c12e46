/*
 * Reads attribute names and their text values from a session database that is either SQLite or SQL
 * Server. Each public query method opens its own connection through GetOpenConnection, runs one
 * Dapper query chosen by the connection's DbEngine, and disposes the connection when the query
 * returns. Instances come only from CreateDataItemReader, which runs Core.CheckInitialized before
 * handing one out.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess.Dapper;

namespace PRIDETIX.SqlRace.Domain
{
    public class DataItemReader
    {
        /// <summary>
        /// Internal, so code outside this assembly must go through CreateDataItemReader.
        /// </summary>
        internal DataItemReader() { }

        public static DataItemReader CreateDataItemReader()
        {
            Core.CheckInitialized();
            return new DataItemReader();
        }

        /// <summary>
        /// Returns a list of all data item names from the current data source
        /// </summary>
        public List<string> GetNames(ConnectionInformationBase connectionInformation)
        {
            List<string> names = new List<string>();

            // The using block disposes the connection that GetOpenConnection opened, even if the
            // query throws.
            using (DbConnection connection = GetOpenConnection(connectionInformation))
            {
                // SQLite tables are unqualified, while SQL Server tables sit in the PRIDETIX
                // schema; the two strings differ only in that prefix.
                names = connection.Query<string>(connectionInformation.DbEngine == DbEngine.SqLite
                    ? "SELECT AttributeName FROM Attribute"
                    : "SELECT AttributeName FROM PRIDETIX.Attribute").ToList();
            }
            // An empty Attribute table gives an empty list, not null.
            return names;
        }

        public List<DataItem> GetItems(ConnectionInformationBase connectionInformation)
        {
            List<DataItem> items = new List<DataItem>();

            using (DbConnection connection = GetOpenConnection(connectionInformation))
            {
                // Both branches run the same query and differ only in the schema prefix, so a
                // change to one must be made in the other.
                if (connectionInformation.DbEngine == DbEngine.SqLite)
                {
                    // DISTINCT collapses repeated name and value pairs across sessions into one
                    // item. Only rows with AdditionalSelectorId equal to -1 are read, and
                    // empty-string values are dropped.
                    items = connection.Query<DataItem>(@"SELECT DISTINCT
                        a.AttributeName AS Name
                        , v.AttributeValue AS Value
                    FROM SessionAttributeNVarcharValue v
                    INNER JOIN Attribute a 
                        ON v.AttributeId = a.AttributeId 
                    WHERE v.AdditionalSelectorId = -1
                    AND v.AttributeValue != ''").ToList();
                }
                else
                {
                    items = connection.Query<DataItem>(@"SELECT DISTINCT
                        a.AttributeName AS Name
                        , v.AttributeValue AS Value
                    FROM [PRIDETIX].SessionAttributeNVarcharValue v
                    INNER JOIN [PRIDETIX].Attribute a 
                        ON v.AttributeId = a.AttributeId 
                    WHERE v.AdditionalSelectorId = -1
                    AND v.AttributeValue != ''").ToList();
                }
            }
            return items;
        }

        public List<DataItem> GetItemsByName(ConnectionInformationBase connectionInformation, string name)
        {
            List<DataItem> items = new List<DataItem>();

            using (DbConnection connection = GetOpenConnection(connectionInformation))
            {
                if (connectionInformation.DbEngine == DbEngine.SqLite)
                {
                    // Unlike GetItems, this query has no empty-string filter, so an item with an
                    // empty Value can be returned. The name is bound as the @name parameter from
                    // the anonymous object rather than spliced into the SQL text.
                    items = connection.Query<DataItem>(@"SELECT DISTINCT
                        a.AttributeName AS Name
                        , v.AttributeValue AS Value
                    FROM SessionAttributeNVarcharValue v
                    INNER JOIN Attribute a 
                        ON v.AttributeId = a.AttributeId 
                    WHERE a.AttributeName = @name
                        AND v.AdditionalSelectorId = -1", new { name }).ToList();
                }
                else
                {
                    items = connection.Query<DataItem>(@"SELECT DISTINCT
                        a.AttributeName AS Name
                        , v.AttributeValue AS Value
                    FROM [PRIDETIX].SessionAttributeNVarcharValue v
                    INNER JOIN [PRIDETIX].Attribute a 
                        ON v.AttributeId = a.AttributeId 
                    WHERE a.AttributeName = @name
                        AND v.AdditionalSelectorId = -1", new { name }).ToList();
                }
            }
            return items;
        }

        private static DbConnection GetOpenConnection(ConnectionInformationBase connectionInformation)
        {
            // Remote connections are rejected before any connection object is created.
            if (connectionInformation is RemoteConnectionInformation)
            {
                throw new ArgumentException("A remote connection is not supported when retrieving data items");
            }

            // The SQLite connection string goes through BuildPooledConnectionString before use,
            // while the SQL Server string is used as given.
            DbConnection connection = connectionInformation.DbEngine == DbEngine.SqLite
                ? new SQLiteConnection(SQLiteDataHelper.BuildPooledConnectionString(connectionInformation.ConnectionString))
                : new SqlConnection(connectionInformation.ConnectionString);
            // The connection is returned already open, and the caller owns it and must dispose it.
            connection.Open();
            return connection;
        }
    }
}
