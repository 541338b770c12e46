/*
 * SQL Server marker data access for the newer schema, extending SqlServerMarkerDalV0 and
 * inheriting its Delete. Add stores the start and end timestamps and the marker GUID through
 * prc_MarkerInsertV1 and writes the returned key back to the marker. It then inserts one label row
 * per entry in marker.Properties, using a second command from the same helper. GetItems runs two
 * procedures on one helper, one for the session's markers and one for all of that session's
 * labels, and then attaches the labels to their markers in memory by MarkerId.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Extensions;
using System.Data.SqlClient;
using System;

namespace PRIDETIX.SqlRace.Domain.Repositories.Markers
{
    internal class SqlServerMarkerDalV1 : SqlServerMarkerDalV0
    {
        public SqlServerMarkerDalV1(ConnectionContextBase connectionContext) : base(connectionContext) { }

        /// <summary>
        /// Builds one stored-procedure command with eight parameters and reuses it for every
        /// property, changing only the per-property values between runs. pMarkerId is set once
        /// because all the labels belong to the same marker. This must run after the marker insert,
        /// because it reads marker.Id.
        /// </summary>
        private static void AddMarkerLabels(DbCommand markerLabelCommand, Marker marker)
        {
            markerLabelCommand.CommandText = "prc_MarkerLabelInsertV1";
            markerLabelCommand.CommandType = CommandType.StoredProcedure;

            var pMarkerId = markerLabelCommand.CreateParameter();
            pMarkerId.DbType = DbType.Int32;
            pMarkerId.ParameterName = "pMarkerId";
            pMarkerId.Value = marker.Id;

            var pLabelId = markerLabelCommand.CreateParameter();
            pLabelId.DbType = DbType.Int32;
            // pLabelId is the only output parameter. After each execution its value is cast to int
            // and stored on that property, so each property ends up with the key of its own label
            // row.
            pLabelId.Direction = ParameterDirection.Output;
            pLabelId.ParameterName = "pLabelId";

            var pName = markerLabelCommand.CreateParameter();
            pName.DbType = DbType.String;
            pName.ParameterName = "pName";

            var pLabel = markerLabelCommand.CreateParameter();
            pLabel.DbType = DbType.String;
            pLabel.ParameterName = "pLabel";

            var pValue = markerLabelCommand.CreateParameter();
            pValue.DbType = DbType.String;
            pValue.ParameterName = "pValue";

            var pDescription = markerLabelCommand.CreateParameter();
            pDescription.DbType = DbType.String;
            pDescription.ParameterName = "pDescription";

            var pFormat = markerLabelCommand.CreateParameter();
            pFormat.DbType = DbType.String;
            pFormat.ParameterName = "pFormat";

            var pUnit = markerLabelCommand.CreateParameter();
            pUnit.DbType = DbType.String;
            pUnit.ParameterName = "pUnit";

            markerLabelCommand.Parameters.Add(pMarkerId);
            markerLabelCommand.Parameters.Add(pLabelId);
            markerLabelCommand.Parameters.Add(pName);
            markerLabelCommand.Parameters.Add(pLabel);
            markerLabelCommand.Parameters.Add(pValue);
            markerLabelCommand.Parameters.Add(pDescription);
            markerLabelCommand.Parameters.Add(pFormat);
            markerLabelCommand.Parameters.Add(pUnit);

            // With no properties, the loop body never runs and the label procedure is never
            // called. Example: three properties give three runs of prc_MarkerLabelInsertV1 and
            // three LabelId assignments.
            foreach (var p in marker.Properties)
            {
                pName.Value = p.Name;
                pLabel.Value = p.Label;
                pValue.Value = p.Value;
                pDescription.Value = p.Description;
                pFormat.Value = p.Format;
                pUnit.Value = p.Unit;
                markerLabelCommand.ExecuteNonQuery();
                p.LabelId = (int)pLabelId.Value;
            }
        }

        public override int Add(Marker item)
        {
            using (var sqlCommandHelper = new SqlServerDataHelper(ConnectionString))
            {
                sqlCommandHelper.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, item.SessionId);
                sqlCommandHelper.AddParameter("pText", ParameterDirection.Input, SqlDbType.NVarChar, item.Label);
                sqlCommandHelper.AddParameter("pTimestamp", ParameterDirection.Input, SqlDbType.BigInt, item.StartTimestamp);
                // pEndTimestamp and pMarkerGUID are the inputs that the V0 insert does not send.
                sqlCommandHelper.AddParameter("pEndTimestamp", ParameterDirection.Input, SqlDbType.BigInt, item.EndTimestamp);
                sqlCommandHelper.AddParameter("pMarkerType", ParameterDirection.Input, SqlDbType.NVarChar, item.MarkerType);
                sqlCommandHelper.AddParameter("pStatusText", ParameterDirection.Input, SqlDbType.NVarChar, item.Description);
                sqlCommandHelper.AddParameter("pMarkerGUID", ParameterDirection.Input, SqlDbType.UniqueIdentifier, item.MarkerGuid);

                var outputParameter = sqlCommandHelper.AddParameter("pMarkerId", ParameterDirection.Output, SqlDbType.Int, 32, 0);
                sqlCommandHelper.ExecuteNonQuery("prc_MarkerInsertV1");

                // Id must be set before AddMarkerLabels is called, because that method copies
                // marker.Id into its pMarkerId parameter.
                item.Id = (int)outputParameter.Value;
                // The label command is created inside the using block, so the label inserts run
                // while the helper is still alive.
                AddMarkerLabels(sqlCommandHelper.CreateCommand(), item);

                return item.Id;
            }
        }

        public override IList<Marker> GetItems(int sessionId)
        {
            var markers = new List<Marker>();
            var markerLabels = new List<MarkerLabel>();

            using (var sqlCommandHelper = new SqlServerDataHelper(ConnectionString))
            {
                // The second procedure call below binds no parameter of its own, so it relies on
                // this one still being bound on the helper.
                sqlCommandHelper.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, sessionId);
                using (var dataReader = sqlCommandHelper.ExecuteDataReader("prc_MarkerBySessionGetV1"))
                {
                    var markerIdOrdinal = dataReader.GetOrdinal("MarkerId");
                    var markerTextOrdinal = dataReader.GetOrdinal("Text");
                    var markerTimestampOrdinal = dataReader.GetOrdinal("Timestamp");
                    var markerEndTimestampOrdinal = dataReader.GetOrdinal("EndTimestamp");
                    var markerTypeOrdinal = dataReader.GetOrdinal("MarkerType");
                    var statusTextOrdinal = dataReader.GetOrdinal("StatusText");
                    var markerGUIdOrdinal = dataReader.GetOrdinal("MarkerGUID");

                    while (dataReader.Read())
                    {
                        // Both timestamps are read through GetNullableLongValue. The text, type
                        // and status columns are passed through ToString, so DBNull becomes an
                        // empty string.
                        var marker = new Marker(
                            dataReader.GetNullableLongValue(markerTimestampOrdinal),
                            dataReader.GetNullableLongValue(markerEndTimestampOrdinal),
                            dataReader[markerTextOrdinal].ToString(),
                            dataReader[markerTypeOrdinal].ToString(),
                            dataReader[statusTextOrdinal].ToString())
                        {
                            SessionId = sessionId,
                            Id = (int)dataReader[markerIdOrdinal],
                            MarkerGuid = (Guid)dataReader[markerGUIdOrdinal]
                        };
                        markers.Add(marker);
                    }
                }

                // The labels for the whole session come back in one result set rather than one
                // query per marker.
                using (var dataReader = sqlCommandHelper.ExecuteDataReader("prc_MarkerLabelBySessionGetV1"))
                {
                    var markerIdOrdinal = dataReader.GetOrdinal("MarkerId");
                    var nameOrdinal = dataReader.GetOrdinal("Name");
                    var labelOrdinal = dataReader.GetOrdinal("Label");
                    var valueOrdinal = dataReader.GetOrdinal("Value");
                    var formatOrdinal = dataReader.GetOrdinal("Format");
                    var unitOrdinal = dataReader.GetOrdinal("Unit");
                    var descriptionOrdinal = dataReader.GetOrdinal("Description");

                    while (dataReader.Read())
                    {
                        // MarkerId is the value the matching pass below uses to join each label to
                        // its marker.
                        markerLabels.Add(new MarkerLabel
                        {
                            MarkerId = dataReader.GetInt32(markerIdOrdinal),
                            Name = dataReader[nameOrdinal].ToString(),
                            Label = dataReader[labelOrdinal].ToString(),
                            Value = dataReader[valueOrdinal].ToString(),
                            Format = dataReader[formatOrdinal].ToString(),
                            Unit = dataReader[unitOrdinal].ToString(),
                            Description = dataReader[descriptionOrdinal].ToString(),
                        });
                    }
                }
            }

            // Matching is a nested scan in which each marker filters the full label list. Example:
            // 4 markers and 10 labels cost 40 comparisons. A label whose MarkerId matches no
            // marker is dropped, and a marker with no matching labels gets none.
            foreach (var marker in markers)
            {
                foreach (var markerLabel in markerLabels.Where(s => s.MarkerId == marker.Id))
                {
                    marker.AddLabel(markerLabel);
                }
            }
         
            return markers;

        }
    }
}
