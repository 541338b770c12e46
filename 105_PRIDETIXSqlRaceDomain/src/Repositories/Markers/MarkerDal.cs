/*
 * Saves and loads session markers through stored procedures. Add inserts one marker and writes the
 * database-assigned id back onto it, while GetItems reads all markers of a session into a list.
 * Each call opens its own DataHelper on the connection string and disposes it when done.
 */
using System.Collections.Generic;
using System.Data;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Repositories.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.Markers
{
    internal class MarkerDal : MarkerDalBase, IMarkerDal
    {
        public MarkerDal(ConnectionContextBase connectionContext)
            : base(connectionContext)
        {
        }


        public int Add(Marker marker)
        {
            using (var dataAccess = new DataHelper(ConnectionString))
            {
                dataAccess.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, marker.SessionId);
                dataAccess.AddParameter("pText", ParameterDirection.Input, SqlDbType.NVarChar, marker.Message);
                dataAccess.AddParameter("pTimestamp", ParameterDirection.Input, SqlDbType.BigInt, marker.Timestamp);
                // Output parameter that carries the new marker id back from the procedure; it is
                // read only after ExecuteNonQuery.
                var pMarkerId = dataAccess.AddParameter("pMarkerId", ParameterDirection.Output, SqlDbType.Int, 32, 0);

                dataAccess.ExecuteNonQuery("prc_MarkerInsert");

                // The passed marker is changed in place, and its new id is also returned.
                marker.Id = (int)pMarkerId.Value;
                return marker.Id;
            }
        }


        public IList<Marker> GetItems(int sessionId)
        {
            var markers = new List<Marker>();
            using (var dataAccess = new DataHelper(ConnectionString))
            {
                dataAccess.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, sessionId);
                using (var dr = dataAccess.ExecuteDataReader("prc_MarkerBySessionGet"))
                {
                    // Column ordinals are looked up once, before the loop, and reused for every
                    // row.
                    var idOrdinal = dr.GetOrdinal("MarkerId");
                    var textOrdinal = dr.GetOrdinal("Text");
                    var timestampOrdinal = dr.GetOrdinal("Timestamp");
                    while (dr.Read())
                    {
                        var marker = new Marker((long)dr[timestampOrdinal], dr[textOrdinal].ToString())
                        {
                            SessionId = sessionId,
                            Id = (int)dr[idOrdinal]
                        };
                        markers.Add(marker);
                    }
                }
            }
            // A session with no markers yields an empty list, not null.
            return markers;
        }
    }
}
