/*
 * SQLite marker data access for the older schema, which runs inline SQL against the Marker table
 * instead of stored procedures. Each method opens its own SQLiteDataHelper on the context's
 * connection string and binds named parameters. Add inserts a row and reads back the generated
 * key, GetItems returns a session's markers ordered by timestamp, and Delete removes one row by
 * MarkerId. Add and GetItems are virtual so SqliteMarkerDalV1 can add end timestamps, GUIDs and
 * labels while inheriting Delete.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Repositories.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.Markers
{
    internal class SqliteMarkerDalV0 : DataAccessBase, IMarkerDal
    {
        public SqliteMarkerDalV0(ConnectionContextBase connectionContext) : base(connectionContext.ConnectionString)
        {
        }

        public virtual int Add(Marker item)
        {
            using (var sqliteDataHelper = new SQLiteDataHelper(ConnectionString))
            {
                sqliteDataHelper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, item.SessionId);
                sqliteDataHelper.AddParameter("pText", ParameterDirection.Input, DbType.String, item.Label);
                // StartTimestamp is nullable here. GetValueOrDefault sends 0 when it has no value,
                // so a marker without a start time is stored with timestamp 0.
                sqliteDataHelper.AddParameter("pTimestamp", ParameterDirection.Input, DbType.Int64, item.StartTimestamp.GetValueOrDefault()); 
                sqliteDataHelper.AddParameter("pMarkerType", ParameterDirection.Input, DbType.String, item.MarkerType);
                sqliteDataHelper.AddParameter("pStatusText", ParameterDirection.Input, DbType.String, item.Description);

                // The INSERT and SELECT last_insert_rowid() run as one scalar call, so the value
                // returned is the rowid of the row just inserted. SQLite returns it as a 64-bit
                // integer, which is why it is unboxed as long before being narrowed to int.
                // CreateDateTime is filled by date('now') in SQL, not from any marker property.
                var markerId = (long)sqliteDataHelper.ExecuteScalar(@"
                    INSERT INTO [Marker]
                    (
                          [SessionId]
                        , [Text]
                        , [Timestamp]
                        , [MarkerType]
                        , [StatusText]
                        , [CreateDateTime]
                    )
                    VALUES
                    (
                          @pSessionId
                        , @pText
                        , @pTimestamp
                        , @pMarkerType
                        , @pStatusText
                        , date('now')
                    );
                    SELECT last_insert_rowid();
                ");
                // The key is written back to the marker so that a later Delete, which filters on
                // MarkerId, can find the row.
                item.Id = (int)markerId;
                return (int)markerId;
            }
        }

        public virtual IList<Marker> GetItems(int sessionId)
        {
            var markers = new List<Marker>();

            using (var sqliteDataHelper = new SQLiteDataHelper(ConnectionString))
            {
                sqliteDataHelper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, sessionId);

                // ORDER BY Timestamp makes the returned list ascending by start time.
                using (var dataReader = sqliteDataHelper.ExecuteDataReader(@"SELECT MarkerId
                     , [Text]
                     , [Timestamp]
                     , [MarkerType]
                     , [StatusText]
                 FROM Marker
                 WHERE SessionId = @pSessionId
                 ORDER BY[Timestamp]"))
                {
                    var markerIdOrdinal = dataReader.GetOrdinal("MarkerId");
                    var markerTextOrdinal = dataReader.GetOrdinal("Text");
                    var markerTimestampOrdinal = dataReader.GetOrdinal("Timestamp");
                    var markerTypeOrdinal = dataReader.GetOrdinal("MarkerType");
                    var statusTextOrdinal = dataReader.GetOrdinal("StatusText");
                    while (dataReader.Read())
                    {
                        // A null Timestamp would make GetInt64 throw. The text columns pass
                        // through ToString, so null columns become empty strings.
                        var marker = new Marker(
                            dataReader.GetInt64(markerTimestampOrdinal),
                            dataReader[markerTextOrdinal].ToString(),
                            dataReader[statusTextOrdinal].ToString(),
                            dataReader[markerTypeOrdinal].ToString())
                        {
                            SessionId = sessionId,
                            Id = dataReader.GetInt32(markerIdOrdinal)
                        };
                        markers.Add(marker);
                    }
                }
            }
            return markers;
        }

        public virtual void Delete(Marker item)
        {
            using (var sqliteDataHelper = new SQLiteDataHelper(ConnectionString))
            {
                // The marker must already carry the key set by Add or GetItems, because MarkerId
                // is the only filter.
                sqliteDataHelper.AddParameter("pMarkerId", ParameterDirection.Input, DbType.Int32, item.Id);
                sqliteDataHelper.ExecuteNonQuery(@"DELETE FROM [Marker] WHERE[MarkerId] = @pMarkerId");
            }
        }
    }
}
