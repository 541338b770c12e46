using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

namespace PRIDETIX.SqlRace.Domain.Repositories.Maps
{
    /// <summary>
    /// Maps of the sessions of a server database: a Map row for each, with its break points and
    /// values in a LinearMap or BilinearMap row (the tables of the local files). The additional
    /// selector is the lap number of a lap map and -1 for a map of the whole session. Subclasses
    /// build the map objects from the rows read.
    /// </summary>
    internal abstract class MapDalBase<T> : DataAccessBase
        where T : MapBase
    {
        protected MapDalBase(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Builds a map from the current row, without its points. The row carries the columns
        /// MapId, MapTypeId, AdditionalSelectorId, the name, description, units and format, and
        /// the conversion names of both map kinds.
        /// </summary>
        protected abstract T BuildMapType(MapType type, IDataReader reader, int mapNameOrdinal, int mapDescriptionOrdinal, int unitsOrdinal, int formatOrdinal);

        /// <summary>
        /// Receives the raw Y break point bytes. T is only a MapBase, which has no Y points, so the
        /// subclass decodes them and sets them on its bilinear type.
        /// </summary>
        protected abstract void BuildBilinearMapDataPoints(ref T map, byte[] breakYPointsBytes);

        /// <summary>
        /// Writes the common Map row and sets the new id on the map.
        /// </summary>
        protected void Add(T map, MapType type, int? additionalSelector)
        {
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, map.SessionId);
                helper.AddParameter("pMapTypeId", ParameterDirection.Input, DbType.Int16, (short)type);
                // No selector is stored as -1, the marker for a map of the whole session.
                helper.AddParameter("pSelector", ParameterDirection.Input, DbType.Int32, additionalSelector ?? -1);
                helper.AddParameter("pMapName", ParameterDirection.Input, DbType.String, map.Name);
                // Null description, units and format are stored as empty strings, so they read
                // back as empty, not null.
                helper.AddParameter("pMapDescription", ParameterDirection.Input, DbType.String, map.Description ?? string.Empty);
                helper.AddParameter("pUnits", ParameterDirection.Input, DbType.String, map.Units ?? string.Empty);
                helper.AddParameter("pFormat", ParameterDirection.Input, DbType.String, map.Format ?? string.Empty);
                // SCOPE_IDENTITY in the same batch gives this insert's identity and not one made
                // by a trigger. It is cast to int because SQL Server returns it as a decimal.
                map.Id = Convert.ToInt32(helper.ExecuteScalar(@"INSERT INTO [Map] ([SessionId], [MapTypeId], [AdditionalSelectorId], [MapName], [MapDescription], [Units], [Format])
                    VALUES (@pSessionId, @pMapTypeId, @pSelector, @pMapName, @pMapDescription, @pUnits, @pFormat);
                    SELECT CAST(SCOPE_IDENTITY() AS int);", CommandType.Text));
            }
        }

        /// <summary>
        /// map.Id must already hold the id set by Add, since the point row is keyed by it.
        /// </summary>
        protected void AddLinearMap(T map)
        {
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                // The X break points go to the column BreakPoints here, but to BreakXPoints in
                // BilinearMap.
                AddPointParameters(helper, map);
                helper.ExecuteNonQuery(@"INSERT INTO [LinearMap] ([MapId], [ConversionXFunctionName], [ConversionValueFunctionName], [BreakPoints], [Values], [CreateDateTime])
                    VALUES (@pMapId, @pConversionX, @pConversionValue, @pBreakXPoints, @pValues, @pCreateDateTime)", CommandType.Text);
            }
        }

        protected void AddBiLinearMap(T map, string conversionYFunctionName, double[] breakYPoints)
        {
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                AddPointParameters(helper, map);
                helper.AddParameter("pConversionY", ParameterDirection.Input, DbType.String, conversionYFunctionName ?? string.Empty);
                // Null Y points are stored as an empty blob.
                helper.AddParameter("pBreakYPoints", ParameterDirection.Input, DbType.Binary, MapBase.GetBytes(breakYPoints ?? new double[0]));
                helper.ExecuteNonQuery(@"INSERT INTO [BilinearMap] ([MapId], [ConversionXFunctionName], [ConversionYFunctionName], [ConversionValueFunctionName], [BreakXPoints], [BreakYPoints], [Values], [CreateDateTime])
                    VALUES (@pMapId, @pConversionX, @pConversionY, @pConversionValue, @pBreakXPoints, @pBreakYPoints, @pValues, @pCreateDateTime)", CommandType.Text);
            }
        }

        protected void Delete(int mapId)
        {
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                helper.AddParameter("pMapId", ParameterDirection.Input, DbType.Int32, mapId);
                // The map type is not known here, so both point tables are cleared. The rows that
                // refer to the Map row go before the Map row itself.
                helper.ExecuteNonQuery(@"DELETE FROM [LinearMap] WHERE [MapId] = @pMapId;
                    DELETE FROM [BilinearMap] WHERE [MapId] = @pMapId;
                    DELETE FROM [Map] WHERE [MapId] = @pMapId", CommandType.Text);
            }
        }

        /// <summary>
        /// The maps of the session, without their points. A pGetLapMaps parameter of 1 selects the
        /// lap maps, otherwise the maps of the whole session are read.
        /// </summary>
        protected IList<T> GetItems(int sessionId, List<SqlParameter> parameters)
        {
            // Only a pGetLapMaps parameter whose value converts to 1 counts. Any other parameter
            // is ignored, and with none the session maps are read.
            var lapMaps = parameters.Any(p => p.ParameterName == "pGetLapMaps" && Convert.ToInt32(p.Value) == 1);
            var maps = new List<T>();
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, sessionId);
                // A NULL selector counts as -1, a session map. Only "<>" or "=" is added to the
                // SQL text. Both point tables are joined, so the columns of the other map kind are
                // NULL, and the aliases tell the two kinds apart.
                using (var reader = helper.ExecuteDataReader(@"SELECT m.[MapId], m.[MapTypeId], COALESCE(m.[AdditionalSelectorId], -1) AS [AdditionalSelectorId],
                        m.[MapName], m.[MapDescription], m.[Units], m.[Format],
                        l.[ConversionXFunctionName] AS [LinearConversionXFunctionName], l.[ConversionValueFunctionName] AS [LinearConversionValueFunctionName],
                        b.[ConversionXFunctionName] AS [BilinearConversionXFunctionName], b.[ConversionValueFunctionName] AS [BilinearConversionValueFunctionName],
                        b.[ConversionYFunctionName]
                    FROM [Map] m
                    LEFT JOIN [LinearMap] l ON l.[MapId] = m.[MapId]
                    LEFT JOIN [BilinearMap] b ON b.[MapId] = m.[MapId]
                    WHERE m.[SessionId] = @pSessionId AND COALESCE(m.[AdditionalSelectorId], -1) " + (lapMaps ? "<>" : "=") + @" -1
                    ORDER BY m.[MapId]", CommandType.Text))
                {
                    var mapIdOrdinal = reader.GetOrdinal("MapId");
                    var mapTypeOrdinal = reader.GetOrdinal("MapTypeId");
                    var mapNameOrdinal = reader.GetOrdinal("MapName");
                    var mapDescriptionOrdinal = reader.GetOrdinal("MapDescription");
                    var unitsOrdinal = reader.GetOrdinal("Units");
                    var formatOrdinal = reader.GetOrdinal("Format");
                    while (reader.Read())
                    {
                        // Convert.ToInt32 takes whatever integer type the provider returns for
                        // MapTypeId.
                        var map = BuildMapType((MapType)Convert.ToInt32(reader[mapTypeOrdinal]), reader, mapNameOrdinal, mapDescriptionOrdinal, unitsOrdinal, formatOrdinal);
                        map.Id = Convert.ToInt32(reader[mapIdOrdinal]);
                        // The session id comes from the argument; it is not selected.
                        map.SessionId = sessionId;
                        maps.Add(map);
                    }
                }
            }

            return maps;
        }

        /// <summary>
        /// Fills in the break points and values of a map read before; the pMapTypeId parameter
        /// tells which point table holds them.
        /// </summary>
        protected void GetDataPoints(ref T map, List<SqlParameter> parameters)
        {
            // First throws InvalidOperationException if no pMapTypeId parameter is given.
            var type = (MapType)Convert.ToInt32(parameters.First(p => p.ParameterName == "pMapTypeId").Value);
            using (var helper = new SqlServerDataHelper(ConnectionString))
            {
                helper.AddParameter("pMapId", ParameterDirection.Input, DbType.Int32, map.Id);
                // Every type other than BiLinear is read from LinearMap.
                if (type == MapType.BiLinear)
                {
                    using (var reader = helper.ExecuteDataReader("SELECT [BreakXPoints], [BreakYPoints], [Values] FROM [BilinearMap] WHERE [MapId] = @pMapId", CommandType.Text))
                    {
                        // With no point row, the map is left as it was.
                        if (reader.Read())
                        {
                            map.BreakXPoints = MapBase.GetValuesFromBytes((byte[])reader[0]);
                            map.Values = MapBase.GetValuesFromBytes((byte[])reader[2]);
                            BuildBilinearMapDataPoints(ref map, (byte[])reader[1]);
                        }
                    }
                }
                else
                {
                    using (var reader = helper.ExecuteDataReader("SELECT [BreakPoints], [Values] FROM [LinearMap] WHERE [MapId] = @pMapId", CommandType.Text))
                    {
                        if (reader.Read())
                        {
                            map.BreakXPoints = MapBase.GetValuesFromBytes((byte[])reader[0]);
                            map.Values = MapBase.GetValuesFromBytes((byte[])reader[1]);
                        }
                    }
                }
            }
        }

        private static void AddPointParameters(SqlServerDataHelper helper, T map)
        {
            helper.AddParameter("pMapId", ParameterDirection.Input, DbType.Int32, map.Id);
            helper.AddParameter("pConversionX", ParameterDirection.Input, DbType.String, map.ConversionXFunctionName ?? string.Empty);
            helper.AddParameter("pConversionValue", ParameterDirection.Input, DbType.String, map.ConversionValueFunctionName ?? string.Empty);
            helper.AddParameter("pBreakXPoints", ParameterDirection.Input, DbType.Binary, MapBase.GetBytes(map.BreakXPoints ?? new double[0]));
            helper.AddParameter("pValues", ParameterDirection.Input, DbType.Binary, MapBase.GetBytes(map.Values ?? new double[0]));
            // The creation time is the UTC time of writing.
            helper.AddParameter("pCreateDateTime", ParameterDirection.Input, DbType.DateTime, DateTime.UtcNow);
        }
    }
}
