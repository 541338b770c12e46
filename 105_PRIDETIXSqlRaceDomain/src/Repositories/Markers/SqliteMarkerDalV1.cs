/*
 * SQLite marker data access for the newer schema, extending SqliteMarkerDalV0 and inheriting its
 * Delete. Add inserts the marker with its GUID as text and its end timestamp, writes the returned
 * rowid back to the marker, and then inserts one MarkerLabel row per property through a command
 * from the same helper. GetItems reads the session's markers ordered by timestamp. For each row,
 * while the marker reader is still open, it runs a separate query for that marker's labels and
 * attaches them, so labels are fetched with one query per marker.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Repositories.Interfaces;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Repositories.Markers
{
    internal class SqliteMarkerDalV1 : SqliteMarkerDalV0
    {
        public SqliteMarkerDalV1(ConnectionContextBase connectionContext) : base(connectionContext) { }

        /// <summary>
        /// Prepares one INSERT command with seven parameters and runs it once per entry in
        /// marker.Properties, changing only the per-property values between runs. pMarkerId is
        /// fixed from marker.Id, so this must be called after the marker row has its key.
        /// </summary>
        private static void AddMarkerLabels(DbCommand markerLabelCommand, Marker marker)
        {
            markerLabelCommand.CommandText =
                @"INSERT INTO MarkerLabel(MarkerId, Name, Label, Value, Description, Format, Unit)
                        VALUES(@pMarkerId, @pName, @pLabel, @pValue, @pDescription, @pFormat, @pUnit);
                  SELECT last_insert_rowid();";

            var pMarkerId = markerLabelCommand.CreateParameter();
            pMarkerId.DbType = DbType.Int32;
            pMarkerId.ParameterName = "pMarkerId";
            pMarkerId.Value = marker.Id;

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
            markerLabelCommand.Parameters.Add(pName);
            markerLabelCommand.Parameters.Add(pLabel);
            markerLabelCommand.Parameters.Add(pValue);
            markerLabelCommand.Parameters.Add(pDescription);
            markerLabelCommand.Parameters.Add(pFormat);
            markerLabelCommand.Parameters.Add(pUnit);

            foreach (var p in marker.Properties)
            {
                pName.Value = p.Name;
                pLabel.Value = p.Label;
                pValue.Value = p.Value;
                pDescription.Value = p.Description;
                pFormat.Value = p.Format;
                pUnit.Value = p.Unit;
                // Each run returns the new label rowid as a boxed 64-bit integer. It is unboxed as
                // long first, because a boxed long cannot be cast straight to int, then narrowed
                // and stored on the property. With an empty Properties collection, nothing is
                // executed.
                p.LabelId = (int)(long)markerLabelCommand.ExecuteScalar();
            }
        }

        public override int Add(Marker item)
        {
            using (var sqliteDataHelper = new SQLiteDataHelper(ConnectionString))
            {
                sqliteDataHelper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, item.SessionId);
                // The GUID is bound as its string form, and GetItems parses it back with
                // Guid.Parse.
                sqliteDataHelper.AddParameter("pMarkerGuid", ParameterDirection.Input, DbType.String, item.MarkerGuid.ToString());
                sqliteDataHelper.AddParameter("pText", ParameterDirection.Input, DbType.String, item.Label);
                // Unlike V0, StartTimestamp is passed as it is, not through GetValueOrDefault.
                sqliteDataHelper.AddParameter("pTimestamp", ParameterDirection.Input, DbType.Int64, item.StartTimestamp);
                sqliteDataHelper.AddParameter("pEndTimestamp", ParameterDirection.Input, DbType.Int64, item.EndTimestamp);
                sqliteDataHelper.AddParameter("pMarkerType", ParameterDirection.Input, DbType.String, item.MarkerType);
                sqliteDataHelper.AddParameter("pStatusText", ParameterDirection.Input, DbType.String, item.Description);

                // As in V0, the insert and last_insert_rowid run in one scalar call, so the value
                // returned is this marker's rowid.
                var markerId = (long)sqliteDataHelper.ExecuteScalar(@"
                    INSERT INTO [Marker]
                    (
                          [SessionId]
                        , [MarkerGuid]
                        , [Text]
                        , [Timestamp]
                        , [EndTimestamp]
                        , [MarkerType]
                        , [StatusText]
                        , [CreateDateTime]
                    )
                    VALUES
                    (
                          @pSessionId
                        , @pMarkerGuid
                        , @pText
                        , @pTimestamp
                        , @pEndTimestamp
                        , @pMarkerType
                        , @pStatusText
                        , date('now')
                    );
                    SELECT last_insert_rowid();
                ");

                // This is set before AddMarkerLabels, which copies item.Id into the MarkerId of
                // every label row.
                item.Id = (int)markerId;

                // The label inserts share the helper and run inside its using block. The method
                // returns the marker key, not any label key.
                AddMarkerLabels(sqliteDataHelper.CreateCommand(), item);

                return (int)markerId;
            }
        }

        public override IList<Marker> GetItems(int sessionId)
        {
            var markers = new List<Marker>();

            using (var sqliteDataHelper = new SQLiteDataHelper(ConnectionString))
            {
                sqliteDataHelper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, sessionId);

                using (var dataReader = sqliteDataHelper.ExecuteDataReader(@"SELECT MarkerId
                     , [Text]
                     , [Timestamp]
                     , [EndTimestamp]
                     , [MarkerType]
                     , [StatusText]
                     , [MarkerGuid]
                 FROM Marker
                 WHERE SessionId = @pSessionId
                 ORDER BY[Timestamp]"))
                {
                    var markerIdOrdinal = dataReader.GetOrdinal("MarkerId");
                    var markerTextOrdinal = dataReader.GetOrdinal("Text");
                    var markerTimestampOrdinal = dataReader.GetOrdinal("Timestamp");
                    var markerEndTimestampOrdinal = dataReader.GetOrdinal("EndTimestamp");
                    var markerTypeOrdinal = dataReader.GetOrdinal("MarkerType");
                    var statusTextOrdinal = dataReader.GetOrdinal("StatusText");
                    var markerGuidOrdinal = dataReader.GetOrdinal("MarkerGuid");

                    while (dataReader.Read())
                    {
                        // Both timestamps are read through GetNullableLongValue. The text columns
                        // pass through ToString, so null columns become empty strings.
                        var marker = new Marker(
                            dataReader.GetNullableLongValue(markerTimestampOrdinal),
                            dataReader.GetNullableLongValue(markerEndTimestampOrdinal),
                            dataReader[markerTextOrdinal].ToString(),
                            dataReader[markerTypeOrdinal].ToString(),
                            dataReader[statusTextOrdinal].ToString())
                        {
                            SessionId = sessionId,
                            Id = dataReader.GetInt32(markerIdOrdinal)
                        };
                        // An empty or null MarkerGuid column is skipped, which leaves the marker's
                        // GUID as the constructor set it. A non-empty value must be a parseable
                        // GUID, or Guid.Parse throws FormatException.
                        if (!string.IsNullOrEmpty(dataReader[markerGuidOrdinal].ToString()))
                        {
                            marker.MarkerGuid = System.Guid.Parse(dataReader[markerGuidOrdinal].ToString());
                        }
                        // The marker is added to the list before its labels are attached. Because
                        // the same object is changed afterwards, the list still ends up holding
                        // the labels.
                        markers.Add(marker);

                        // A new command is made per marker because GetMarkerLabels adds its own
                        // pMarkerId parameter to whatever command it is given. Reusing one command
                        // would pile up parameters with the same name.
                        var markerLabelCommand = sqliteDataHelper.CreateCommand();
                        var markerLabels = GetMarkerLabels(markerLabelCommand, marker.Id);
                        // GetMarkerLabels is an iterator, so its query runs only when this foreach
                        // enumerates it, and it must be consumed here, inside the helper's using
                        // block. Example: a session with 5 markers issues 1 marker query plus 5
                        // label queries.
                        foreach (var markerLabel in markerLabels)
                        {
                            marker.AddLabel(markerLabel);
                        }
                    }
                }
            }

            return markers;
        }

        /// <summary>
        /// Lazily reads every label row for one marker. Setting CommandText and adding the
        /// parameter happen on the first MoveNext, not when the method is called. The reader is
        /// disposed when enumeration ends or the enumerator is disposed.
        /// </summary>
        private static IEnumerable<MarkerLabel> GetMarkerLabels(DbCommand command, int markerId)
        {
            command.CommandText = "SELECT MarkerId, Name, Label, Value, Format, Unit, Description from MarkerLabel where MarkerId = @pMarkerId";

            var pMarkerId = command.CreateParameter();
            pMarkerId.DbType = DbType.Int32;
            pMarkerId.ParameterName = "pMarkerId";
            pMarkerId.Value = markerId;
            command.Parameters.Add(pMarkerId);

            using (var dataReader = command.ExecuteReader())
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
                    yield return new MarkerLabel
                    {
                        MarkerId = dataReader.GetInt32(markerIdOrdinal),
                        Name = dataReader[nameOrdinal].ToString(),
                        Label = dataReader[labelOrdinal].ToString(),
                        Value = dataReader[valueOrdinal].ToString(),
                        Format = dataReader[formatOrdinal].ToString(),
                        Unit = dataReader[unitOrdinal].ToString(),
                        Description = dataReader[descriptionOrdinal].ToString(),
                    };

                }
            }
        }
    }
}
