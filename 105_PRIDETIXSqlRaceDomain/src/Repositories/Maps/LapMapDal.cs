/*
 * SQL Server data access for lap maps, built on MapDalBase. Add chooses a MapType from the map's
 * concrete class, writes the header through the base Add with the lap number, and then writes the
 * type-specific data. GetMaps and GetDataPoints build procedure parameters and hand them to base
 * helpers. The overrides BuildMapType and BuildBilinearMapDataPoints turn reader rows and stored
 * bytes into LapLinearMap or LapBilinearMap objects.
 */
using PRIDETIX.SqlRace.Domain.Enumerators;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace PRIDETIX.SqlRace.Domain.Repositories.Maps
{
    internal class SqlServerLapMapDal : MapDalBase<LapMapBase>, IMapDal<LapMapBase>
    {
        public SqlServerLapMapDal(ConnectionContextBase connectionContext)
            : base(connectionContext.ConnectionString)
        { }


        /// <summary>
        /// Dispatch uses two independent type checks. A map of neither subtype causes no write, and
        /// its current Id is returned unchanged.
        /// </summary>
        public int Add(LapMapBase map)
        {
            if (map is LapBilinearMap)
            {
                var biLinearMap = map as LapBilinearMap;

                // The common header is written before the bilinear part, which carries the Y
                // conversion function name and the Y break points.
                Add(map, MapType.BiLinear, map.LapNumber);

                AddBiLinearMap(map, biLinearMap.ConversionYFunctionName, biLinearMap.BreakYPoints);
            }
            if (map is LapLinearMap)
            {
                Add(map, MapType.Linear, map.LapNumber);

                AddLinearMap(map);
            }

            return map.Id;
        }

        public void Delete(LapMapBase map)
        {
            Delete(map.Id);
        }

        public IList<LapMapBase> GetMaps(int sessionId)
        {
            // The session id and the pGetLapMaps flag set to 1 are the only filters handed to the
            // base GetItems.
            var parameters = new List<SqlParameter>
            {
                new SqlParameter("pSessionId", sessionId),
                new SqlParameter("pGetLapMaps", 1)
            };

            return GetItems(sessionId, parameters);
        }

        public void GetDataPoints(LapMapBase map)
        {
            var parameters = new List<SqlParameter>();
            // Only the map type id is added here. A map of neither subtype is queried with an
            // empty parameter list.
            if (map is LapBilinearMap)
            {
                parameters.Add(new SqlParameter("pMapTypeId", MapType.BiLinear));
            }
            if (map is LapLinearMap)
            {
                parameters.Add(new SqlParameter("pMapTypeId", MapType.Linear));
            }

            // The base method takes the map by ref, but here that only replaces this method's
            // local copy. The caller's reference is unaffected because this method's own parameter
            // is passed by value.
            GetDataPoints(ref map, parameters);
        }

        protected override LapMapBase BuildMapType(MapType type, IDataReader reader, int mapNameOrdinal, int mapDescriptionOrdinal, int unitsOrdinal, int formatOrdinal)
        {
            // All six ordinals are looked up on every call, whatever the type. The reader must
            // therefore expose the columns of both map types, or GetOrdinal throws
            // IndexOutOfRangeException.
            var additionalSelectorId = reader.GetOrdinal("AdditionalSelectorId");
            var linearConversionFunctionName = reader.GetOrdinal("LinearConversionXFunctionName");
            var linearConversionValueFunctionName = reader.GetOrdinal("LinearConversionValueFunctionName");
            var bilinearConversionFunctionName = reader.GetOrdinal("BilinearConversionXFunctionName");
            var bilinearConversionValueFunctionName = reader.GetOrdinal("BilinearConversionValueFunctionName");
            var conversionYFunctionName = reader.GetOrdinal("ConversionYFunctionName");

            switch (type)
            {
                case MapType.Linear:
                    // The selector must come back as a boxed int. Unboxing it straight to short
                    // would throw InvalidCastException, so it is unboxed to int and then narrowed,
                    // which wraps out-of-range values (40000 becomes -25536).
                    return new LapLinearMap(
                            (short)(int)reader[additionalSelectorId],
                            reader[mapNameOrdinal].ToString(),
                            reader[mapDescriptionOrdinal].ToString(),
                            reader[unitsOrdinal].ToString(),
                            reader[formatOrdinal].ToString(),
                            reader[linearConversionFunctionName].ToString(),
                            reader[linearConversionValueFunctionName].ToString());
                case MapType.BiLinear:
                    return new LapBilinearMap(
                            (short)(int)reader[additionalSelectorId],
                            reader[mapNameOrdinal].ToString(),
                            reader[mapDescriptionOrdinal].ToString(),
                            reader[unitsOrdinal].ToString(),
                            reader[formatOrdinal].ToString(),
                            reader[bilinearConversionFunctionName].ToString(),
                            reader[bilinearConversionValueFunctionName].ToString(),
                            reader[conversionYFunctionName].ToString());
                default:
                    // Any MapType other than Linear or BiLinear fails here with the type named in
                    // the message.
                    throw new NotSupportedException(string.Format("Map type {0} not supported.", type));
            }
        }

        protected override void BuildBilinearMapDataPoints(ref LapMapBase map, byte[] breakYPointsBytes)
        {
            // Only bilinear maps have Y break points, so the bytes are ignored for any other map.
            if (!(map is LapBilinearMap))
            {
                return;
            }

            var biLinearMap = map as LapBilinearMap;
            biLinearMap.BreakYPoints = MapBase.GetValuesFromBytes(breakYPointsBytes);
        }
    }
}
