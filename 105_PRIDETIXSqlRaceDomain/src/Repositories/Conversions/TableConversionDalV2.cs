/*
 * Loads and stores table conversions for a session through stored procedures. GetConversions runs
 * one procedure per session, turns each row's stored definition bytes back into a TableConversion
 * with the serializer from SerializerFactory, and stamps the row's id and the session id on it.
 * Add sends a whole DataTable in one call as a structured parameter. Each call opens its own
 * DataHelper on the connection string handed to DataAccessBase, so no connection is held between
 * calls.
 */
using System.Collections.Generic;
using System.Data;
using PRIDETIX.SqlRace.Domain.Infrastructure;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Serialization;

namespace PRIDETIX.SqlRace.Domain.Repositories.Conversions
{
    internal class TableConversionDalV2 : DataAccessBase, IConversionDal<TableConversion>
    {
        public TableConversionDalV2(ConnectionContextBase connectionContext)
            : base(connectionContext.ConnectionString)
        {
        }

        public IList<ConversionBase> GetConversions(int sessionId, System.Version schemaVersion)
        {
            var conversions = new List<ConversionBase>();
            using (DataHelper dh = new DataHelper(ConnectionString))
            {
                dh.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, sessionId);
                using (var dr = dh.ExecuteDataReader("prc_TableConversionBySessionGetV2"))
                {
                    // Column ordinals are looked up once before the loop so each row is read by
                    // index rather than by name.
                    var conversionIdOrdinal = dr.GetOrdinal("ConversionId");
                    var conversionBytesOrdinal = dr.GetOrdinal("DefinitionValue");
                    var tableSerializer = SerializerFactory.GetInstance<ISerializer<TableConversion>>();
                    while (dr.Read())
                    {
                        var conversionId = (int)dr[conversionIdOrdinal];
                        var bytes = (byte[])dr[conversionBytesOrdinal];
                        var tableConversion = tableSerializer.Deserialize(bytes);
                        // Session id and conversion id come from the call argument and the row and
                        // overwrite whatever the deserialized object carried.
                        tableConversion.SessionId = sessionId;
                        tableConversion.Id = conversionId;
                        conversions.Add(tableConversion);
                    }
                }
            }
            return conversions;
        }

        public TypedDataTableBase<TableConversion> CreateDataTable(int initialCapacity, System.Version schemaVersion)
        {
            var tableSerializer = SerializerFactory.GetInstance<ISerializer<TableConversion>>();
            return new TableConversionTableV2(initialCapacity, tableSerializer);
        }

        public void Add(DataTable conversionTable)
        {
            using (DataHelper dh = new DataHelper(ConnectionString))
            {
                // The whole table goes in one round trip as a structured (table-valued) parameter,
                // so its columns have to match what the procedure expects.
                dh.AddParameter("@pConversionTable", ParameterDirection.Input, SqlDbType.Structured, conversionTable);
                dh.CommandTimeout = 300; //5 minutes
                dh.ExecuteNonQuery("prc_TableConversionBulkInsertV2");
            }
        }
    }
}
