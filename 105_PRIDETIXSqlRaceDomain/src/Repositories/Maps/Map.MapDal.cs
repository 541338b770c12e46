/*
 * Stores and loads maps for SQL Server on top of MapDalBase. Add writes the common map record with
 * its MapType, then the type-specific part, and returns the map's Id. The protected overrides
 * BuildMapType and BuildBilinearMapDataPoints turn reader rows into a LinearMap or BilinearMap and
 * fill its Y break points. GetMaps and GetDataPoints pass the session id or the map type as SQL
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Domain.Enumerators;
using System.Data;

namespace PRIDETIX.SqlRace.Domain.Repositories.Maps
{
    internal class SqlServerMapDal : MapDalBase<MapBase>, IMapDal<MapBase>
    {
        public SqlServerMapDal(ConnectionContextBase connectionContext)
            : base(connectionContext.ConnectionString)
        {
        }

        public int Add(MapBase map)
        {
            // The two type checks are separate ifs. Each writes the common record through the base
            // Add first and then calls the matching detail method. A map of neither type is not
            // written at all, but its Id is still returned.
            if (map is BilinearMap)
            {
                var mapBilinear = map as BilinearMap;
                Add(map, MapType.BiLinear, null);
                AddBiLinearMap(map, mapBilinear.ConversionYFunctionName, mapBilinear.BreakYPoints);
            }
            if (map is LinearMap)
            {
                Add(map, MapType.Linear, null);
                AddLinearMap(map);
            }

            return map.Id;
        }

        public void Delete(MapBase map)
        {
            Delete(map.Id);
        }

        protected override MapBase BuildMapType(MapType type, IDataReader reader, int mapNameOrdinal, int mapDescriptionOrdinal, int unitsOrdinal, int formatOrdinal)
        {
            // All five ordinals are looked up whatever the map type, so the result set must
            // contain every one of these columns; GetOrdinal throws if a name is missing.
            var linearConversionXFunctionName = reader.GetOrdinal("LinearConversionXFunctionName");
            var linearConversionValueFunctionName = reader.GetOrdinal("LinearConversionValueFunctionName");
            var bilinearConversionXFunctionName = reader.GetOrdinal("BilinearConversionXFunctionName");
            var bilinearConversionValueFunctionName = reader.GetOrdinal("BilinearConversionValueFunctionName");
            var conversionYFunctionName = reader.GetOrdinal("ConversionYFunctionName");

            switch (type)
            {
                // ToString turns a DBNull column into an empty string, not null.
                case MapType.Linear: return new LinearMap(reader[mapNameOrdinal].ToString(), reader[mapDescriptionOrdinal].ToString(), reader[unitsOrdinal].ToString(), reader[formatOrdinal].ToString(), reader[linearConversionXFunctionName].ToString(), reader[linearConversionValueFunctionName].ToString());
                case MapType.BiLinear: return new BilinearMap(reader[mapNameOrdinal].ToString(), reader[mapDescriptionOrdinal].ToString(), reader[unitsOrdinal].ToString(), reader[formatOrdinal].ToString(), reader[bilinearConversionXFunctionName].ToString(), reader[bilinearConversionValueFunctionName].ToString(), reader[conversionYFunctionName].ToString());
            }

            throw new NotSupportedException(string.Format("Map type {0} not supported.", type));
        }

        protected override void BuildBilinearMapDataPoints(ref MapBase map, byte[] breakYPointsBytes)
        {
            // Linear maps have no Y break points, so this method does nothing for them.
            if (!(map is BilinearMap)) return;
            var bilinearMap = map as BilinearMap;
            bilinearMap.BreakYPoints = MapBase.GetValuesFromBytes(breakYPointsBytes);
        }

        public IList<MapBase> GetMaps(int sessionId)
        {
            var parameters = new List<SqlParameter> { new SqlParameter("pSessionId", sessionId) };
            return GetItems(sessionId, parameters);
        }

        public void GetDataPoints(MapBase map)
        {
            var sqlParameters = new List<SqlParameter>();
            if (map is BilinearMap)
                sqlParameters.Add(new SqlParameter("pMapTypeId", MapType.BiLinear));
            if (map is LinearMap)
                sqlParameters.Add(new SqlParameter("pMapTypeId", MapType.Linear));

            GetDataPoints(ref map, sqlParameters);
        }
    }
}
