using System;
using System.Collections.Generic;
using System.Data;
using PRIDETIX.SqlRace.Domain.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

namespace PRIDETIX.SqlRace.Domain.Repositories.Maps
{
    /// <summary>
    /// Maps of the sessions of a local file: a Map row for each, with its break points and values
    /// in a LinearMap or BilinearMap row. The additional selector is the lap number of a lap map
    /// and -1 for a map of the whole session.
    /// </summary>
    internal abstract class SqliteMapDalBase<T> : DataAccessBase, IMapDal<T>
        where T : MapBase
    {
        protected SqliteMapDalBase(ConnectionContextBase connectionContext)
            : base(connectionContext.ConnectionString)
        {
        }

        /// <summary>
        /// Whether the maps read are lap maps (a selector other than -1).
        /// </summary>
        protected abstract bool IsLapMap { get; }

        /// <summary>
        /// Stored as AdditionalSelectorId. It must be -1 exactly when IsLapMap is false; otherwise
        /// GetMaps of this class skips the row.
        /// </summary>
        protected abstract int SelectorOf(T map);

        /// <summary>
        /// Builds a map read back, without its points; conversionYFunctionName is null for a
        /// linear map.
        /// </summary>
        protected abstract T CreateMap(MapType type, int selector, string name, string description, string units, string format,
                                       string conversionXFunctionName, string conversionValueFunctionName, string conversionYFunctionName);

        /// <summary>
        /// Linear and bilinear maps are stored with their own map type and point row; the new id
        /// is set on the map and returned.
        /// </summary>
        public int Add(T map)
        {
            // Both bilinear classes are tested. Any other map is stored as linear.
            var bilinear = map as BilinearMap;
            var lapBilinear = map as LapBilinearMap;
            var isBilinear = bilinear != null || lapBilinear != null;
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                // Both inserts share one connection and transaction, so a failure before Commit
                // keeps neither the Map row nor its point row.
                helper.OpenConnection();
                using (var transaction = helper.BeginTransaction())
                {
                    helper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, map.SessionId);
                    helper.AddParameter("pMapTypeId", ParameterDirection.Input, DbType.Int16, (short)(isBilinear ? MapType.BiLinear : MapType.Linear));
                    helper.AddParameter("pSelector", ParameterDirection.Input, DbType.Int32, SelectorOf(map));
                    helper.AddParameter("pMapName", ParameterDirection.Input, DbType.String, map.Name);
                    helper.AddParameter("pMapDescription", ParameterDirection.Input, DbType.String, map.Description ?? string.Empty);
                    helper.AddParameter("pUnits", ParameterDirection.Input, DbType.String, map.Units ?? string.Empty);
                    helper.AddParameter("pFormat", ParameterDirection.Input, DbType.String, map.Format ?? string.Empty);
                    // last_insert_rowid comes back as a 64-bit integer and is narrowed to int.
                    map.Id = (int)(long)helper.ExecuteScalar(@"INSERT INTO [Map] ([SessionId], [MapTypeId], [AdditionalSelectorId], [MapName], [MapDescription], [Units], [Format])
                        VALUES (@pSessionId, @pMapTypeId, @pSelector, @pMapName, @pMapDescription, @pUnits, @pFormat);
                        SELECT last_insert_rowid();");

                    // Clears the Map parameters. The point row then takes the new map.Id as
                    // pMapId.
                    helper.Reset();
                    helper.AddParameter("pMapId", ParameterDirection.Input, DbType.Int32, map.Id);
                    helper.AddParameter("pConversionX", ParameterDirection.Input, DbType.String, map.ConversionXFunctionName ?? string.Empty);
                    helper.AddParameter("pConversionValue", ParameterDirection.Input, DbType.String, map.ConversionValueFunctionName ?? string.Empty);
                    helper.AddParameter("pBreakXPoints", ParameterDirection.Input, DbType.Binary, MapBase.GetBytes(map.BreakXPoints ?? new double[0]));
                    helper.AddParameter("pValues", ParameterDirection.Input, DbType.Binary, MapBase.GetBytes(map.Values ?? new double[0]));
                    helper.AddParameter("pCreateDateTime", ParameterDirection.Input, DbType.DateTime, DateTime.UtcNow);
                    if (isBilinear)
                    {
                        // A null Y conversion name is stored as an empty string.
                        helper.AddParameter("pConversionY", ParameterDirection.Input, DbType.String, (bilinear != null ? bilinear.ConversionYFunctionName : lapBilinear.ConversionYFunctionName) ?? string.Empty);
                        helper.AddParameter("pBreakYPoints", ParameterDirection.Input, DbType.Binary, MapBase.GetBytes((bilinear != null ? bilinear.BreakYPoints : lapBilinear.BreakYPoints) ?? new double[0]));
                        helper.ExecuteNonQuery(@"INSERT INTO [BilinearMap] ([MapId], [ConversionXFunctionName], [ConversionYFunctionName], [ConversionValueFunctionName], [BreakXPoints], [BreakYPoints], [Values], [CreateDateTime])
                            VALUES (@pMapId, @pConversionX, @pConversionY, @pConversionValue, @pBreakXPoints, @pBreakYPoints, @pValues, @pCreateDateTime)");
                    }
                    else
                    {
                        helper.ExecuteNonQuery(@"INSERT INTO [LinearMap] ([MapId], [ConversionXFunctionName], [ConversionValueFunctionName], [BreakPoints], [Values], [CreateDateTime])
                            VALUES (@pMapId, @pConversionX, @pConversionValue, @pBreakXPoints, @pValues, @pCreateDateTime)");
                    }

                    transaction.Commit();
                }
            }

            return map.Id;
        }

        public void Delete(T map)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pMapId", ParameterDirection.Input, DbType.Int32, map.Id);
                // Either point table may hold the row, so both are cleared, and the Map row goes
                // last.
                helper.ExecuteNonQuery(@"DELETE FROM [LinearMap] WHERE [MapId] = @pMapId;
                    DELETE FROM [BilinearMap] WHERE [MapId] = @pMapId;
                    DELETE FROM [Map] WHERE [MapId] = @pMapId");
            }
        }

        /// <summary>
        /// The maps of the session, without their points; GetDataPoints fills those in.
        /// </summary>
        public IList<T> GetMaps(int sessionId)
        {
            var maps = new List<T>();
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, sessionId);
                // Columns are read by position below, so their order here must not change.
                // COALESCE takes the conversion names from whichever point row exists;
                // ConversionYFunctionName is NULL for a linear map.
                using (var reader = helper.ExecuteDataReader(@"SELECT m.[MapId], m.[MapTypeId], COALESCE(m.[AdditionalSelectorId], -1), m.[MapName], m.[MapDescription], m.[Units], m.[Format],
                        COALESCE(l.[ConversionXFunctionName], b.[ConversionXFunctionName]), COALESCE(l.[ConversionValueFunctionName], b.[ConversionValueFunctionName]), b.[ConversionYFunctionName]
                    FROM [Map] m
                    LEFT JOIN [LinearMap] l ON l.[MapId] = m.[MapId]
                    LEFT JOIN [BilinearMap] b ON b.[MapId] = m.[MapId]
                    WHERE m.[SessionId] = @pSessionId ORDER BY m.[MapId]"))
                {
                    while (reader.Read())
                    {
                        // Lap and session maps share the table. Rows of the other kind are skipped
                        // here rather than in SQL.
                        var selector = reader.GetInt32(2);
                        if ((selector != -1) != IsLapMap)
                        {
                            continue;
                        }

                        // MapTypeId is read as Int16, the type Add writes. A Map row with no point
                        // row yields empty conversion names. Add stores empty strings for null
                        // description, units and format, so those columns are not NULL.
                        var map = CreateMap((MapType)reader.GetInt16(1), selector, reader.GetString(3), reader.GetString(4), reader.GetString(5), reader.GetString(6),
                                            reader.IsDBNull(7) ? string.Empty : reader.GetString(7),
                                            reader.IsDBNull(8) ? string.Empty : reader.GetString(8),
                                            reader.IsDBNull(9) ? null : reader.GetString(9));
                        map.Id = reader.GetInt32(0);
                        map.SessionId = sessionId;
                        maps.Add(map);
                    }
                }
            }

            return maps;
        }

        public void GetDataPoints(T map)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pMapId", ParameterDirection.Input, DbType.Int32, map.Id);
                // The table is chosen from the object's type, not from the stored MapTypeId.
                if (map is BilinearMap || map is LapBilinearMap)
                {
                    using (var reader = helper.ExecuteDataReader("SELECT [BreakXPoints], [BreakYPoints], [Values] FROM [BilinearMap] WHERE [MapId] = @pMapId"))
                    {
                        if (reader.Read())
                        {
                            map.BreakXPoints = MapBase.GetValuesFromBytes((byte[])reader[0]);
                            var breakYPoints = MapBase.GetValuesFromBytes((byte[])reader[1]);
                            // The lap type is reached from T by casting through MapBase.
                            if (map is BilinearMap bilinear)
                            {
                                bilinear.BreakYPoints = breakYPoints;
                            }
                            else
                            {
                                ((LapBilinearMap)(MapBase)map).BreakYPoints = breakYPoints;
                            }

                            // Values is the third column selected.
                            map.Values = MapBase.GetValuesFromBytes((byte[])reader[2]);
                        }
                    }
                }
                else
                {
                    using (var reader = helper.ExecuteDataReader("SELECT [BreakPoints], [Values] FROM [LinearMap] WHERE [MapId] = @pMapId"))
                    {
                        if (reader.Read())
                        {
                            // In LinearMap the X break points live in the column BreakPoints.
                            map.BreakXPoints = MapBase.GetValuesFromBytes((byte[])reader[0]);
                            map.Values = MapBase.GetValuesFromBytes((byte[])reader[1]);
                        }
                    }
                }
            }
        }
    }
}
