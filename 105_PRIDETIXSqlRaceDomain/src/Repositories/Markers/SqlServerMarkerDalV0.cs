/*
 * SQL Server marker data access for the older schema, built on the connection context's connection
 * string. Each method opens its own SqlServerDataHelper, binds named parameters and calls a stored
 * procedure: prc_MarkerInsert for Add, prc_MarkerBySessionGet for GetItems and prc_MarkerDelete
 * for Delete. The members are virtual so SqlServerMarkerDalV1 can replace Add and GetItems while
 * inheriting Delete.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Repositories.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.Markers
{
    internal class SqlServerMarkerDalV0 : DataAccessBase, IMarkerDal
    {
        public SqlServerMarkerDalV0(ConnectionContextBase connectionContext) : base(connectionContext.ConnectionString)
        {
        }

        public virtual int Add(Marker item)
        {
            using (var sqlCommandHelper = new SqlServerDataHelper(ConnectionString))
            {
                sqlCommandHelper.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, item.SessionId);
                sqlCommandHelper.AddParameter("pText", ParameterDirection.Input, SqlDbType.NVarChar, item.Label);
                sqlCommandHelper.AddParameter("pTimestamp", ParameterDirection.Input, SqlDbType.BigInt, item.StartTimestamp);
                // pText carries the marker's Label and pStatusText carries its Description, so the
                // parameter names differ from the property names.
                sqlCommandHelper.AddParameter("pMarkerType", ParameterDirection.Input, SqlDbType.NVarChar, item.MarkerType);                sqlCommandHelper.AddParameter("pStatusText", ParameterDirection.Input, SqlDbType.NVarChar, item.Description);

                // The procedure returns the new key through this output parameter, which is read
                // only after ExecuteNonQuery. The key is written back to item.Id, so the caller's
                // marker holds its database key as well as getting it as the return value.
                var outputParameter = sqlCommandHelper.AddParameter("pMarkerId", ParameterDirection.Output, SqlDbType.Int, 32, 0);
                sqlCommandHelper.ExecuteNonQuery("prc_MarkerInsert");
                item.Id = (int)outputParameter.Value;

                return item.Id;
            }
        }

        public virtual IList<Marker> GetItems(int sessionId)
        {
            var markers = new List<Marker>();

            using (var sqlCommandHelper = new SqlServerDataHelper(ConnectionString))
            {
                sqlCommandHelper.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, sessionId);

                using (var dataReader = sqlCommandHelper.ExecuteDataReader("prc_MarkerBySessionGet"))
                {
                    var markerIdOrdinal = dataReader.GetOrdinal("MarkerId");
                    var markerTextOrdinal = dataReader.GetOrdinal("Text");
                    var markerTimestampOrdinal = dataReader.GetOrdinal("Timestamp");
                    var markerTypeOrdinal = dataReader.GetOrdinal("MarkerType");
                    var statusTextOrdinal = dataReader.GetOrdinal("StatusText");

                    while (dataReader.Read())
                    {
                        // A null Timestamp column would make GetInt64 throw here. The text columns
                        // go through ToString, which turns DBNull into an empty string.
                        var marker = new Marker(
                            dataReader.GetInt64(markerTimestampOrdinal),
                            dataReader[markerTextOrdinal].ToString(),
                            dataReader[statusTextOrdinal].ToString(),
                            dataReader[markerTypeOrdinal].ToString())
                        {
                            SessionId = sessionId,
                            Id = (int)dataReader[markerIdOrdinal]
                        };
                        markers.Add(marker);
                    }
                }
            }
            return markers;
        }


        public virtual void Delete(Marker item)
        {
            using (var sqlCommandHelper = new SqlServerDataHelper(ConnectionString))
            {
                // Deletion goes by Id alone, so the marker must already hold the key assigned by
                // Add or GetItems.
                sqlCommandHelper.AddParameter("pMarkerId", ParameterDirection.Input, SqlDbType.Int, item.Id);
                sqlCommandHelper.ExecuteNonQuery("prc_MarkerDelete");
            }
        }
    }
}
