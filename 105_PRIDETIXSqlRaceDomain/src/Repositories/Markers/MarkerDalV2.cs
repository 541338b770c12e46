/*
 * Persists markers per session through two stored procedures. Add inserts one marker with
 * prc_MarkerInsert and writes the database-generated id back onto that marker. GetItems reads
 * every marker of a session from prc_MarkerBySessionGet into new Marker objects tagged with the
 * given session id.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Repositories.Interfaces;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace PRIDETIX.SqlRace.Domain.Repositories.Markers
{
    internal class MarkerDalV2 : MarkerDalBase, IMarkerDal
    {
        public MarkerDalV2(ConnectionContextBase connectionContext) : base(connectionContext)
        {
        }

        public int Add(Marker marker)
        {
            using (var dh = new DataHelper(ConnectionString))
            {
                dh.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, marker.SessionId);
                dh.AddParameter("pText", ParameterDirection.Input, SqlDbType.NVarChar, marker.Message);
                dh.AddParameter("pTimestamp", ParameterDirection.Input, SqlDbType.BigInt, marker.Timestamp);
                dh.AddParameter("pMarkerType", ParameterDirection.Input, SqlDbType.NVarChar, marker.MarkerType);
                dh.AddParameter("pStatusText", ParameterDirection.Input, SqlDbType.NVarChar, marker.StatusText);
                // This output parameter receives the new marker's id once the procedure has run.
                var param = dh.AddParameter("pMarkerId", ParameterDirection.Output, SqlDbType.Int, 32, 0);
                dh.ExecuteNonQuery("prc_MarkerInsert");
                // The id is stored on the caller's marker as well as returned, so both agree. The
                // (int) cast throws if the procedure leaves the output as DBNull.
                marker.Id = (int)param.Value;
                return marker.Id;
            }
        }

        public IList<Marker> GetItems(int sessionId)
        {
            var markerList = new List<Marker>();

            using (var dh = new DataHelper(ConnectionString))
            {
                dh.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, sessionId);
                using (var reader = dh.ExecuteDataReader("prc_MarkerBySessionGet"))
                {

                    // Ordinals are resolved once before the loop and reused for every row, so a
                    // missing column fails before any marker is built.
                    var markerId = reader.GetOrdinal("MarkerId");
                    var text = reader.GetOrdinal("Text");
                    var timestamp = reader.GetOrdinal("Timestamp");
                    var markerType = reader.GetOrdinal("MarkerType");
                    var statusText = reader.GetOrdinal("StatusText");

                    while (reader.Read())
                    {
                        // Timestamp and MarkerId are unboxed directly, so those columns must be
                        // bigint and int. A null text, status or type column becomes an empty
                        // string, because DBNull.ToString returns "".
                        var marker = new Marker((long) reader[timestamp], reader[text].ToString(), reader[statusText].ToString(),
                            reader[markerType].ToString())
                        {
                            SessionId = sessionId,
                            Id = (int) reader[markerId]
                        };

                        markerList.Add(marker);
                    }
                }
            }

            return markerList;
        }
    }
}
