using System.Collections.Generic;


namespace ZenteRix.Plugins.Recorders.Common.Configuration
{
    /// <summary>
    /// Two-way mapping between the recorder DataType and SqlRace DataType.
    /// </summary>
    static class DataTypeConversion
    {
        private static readonly Dictionary<DataType, PRIDETIX.SqlRace.Enumerators.DataType> DataTypeConversions =
            new Dictionary<DataType, PRIDETIX.SqlRace.Enumerators.DataType>
            {
                { DataType.Packed, PRIDETIX.SqlRace.Enumerators.DataType.Packed },
                { DataType.Char, PRIDETIX.SqlRace.Enumerators.DataType.Char },
                { DataType.UShort, PRIDETIX.SqlRace.Enumerators.DataType.UShort },
                { DataType.Short, PRIDETIX.SqlRace.Enumerators.DataType.Short },
                { DataType.UInt, PRIDETIX.SqlRace.Enumerators.DataType.UInt },
                { DataType.Int, PRIDETIX.SqlRace.Enumerators.DataType.Int },
                { DataType.LLong, PRIDETIX.SqlRace.Enumerators.DataType.Int },
                { DataType.Float, PRIDETIX.SqlRace.Enumerators.DataType.Float },
                { DataType.TripleFloat, PRIDETIX.SqlRace.Enumerators.DataType.TripleFloat },
                { DataType.Double, PRIDETIX.SqlRace.Enumerators.DataType.Double },
            };

        private static readonly Dictionary<PRIDETIX.SqlRace.Enumerators.DataType, DataType> SqlRaceDataTypeConversions =
            new Dictionary<PRIDETIX.SqlRace.Enumerators.DataType, DataType>
            {
                { PRIDETIX.SqlRace.Enumerators.DataType.Packed, DataType.Packed },
                { PRIDETIX.SqlRace.Enumerators.DataType.Char, DataType.Char },
                { PRIDETIX.SqlRace.Enumerators.DataType.UShort, DataType.UShort },
                { PRIDETIX.SqlRace.Enumerators.DataType.Short, DataType.Short },
                { PRIDETIX.SqlRace.Enumerators.DataType.UInt, DataType.UInt },
                { PRIDETIX.SqlRace.Enumerators.DataType.Int, DataType.Int },
                { PRIDETIX.SqlRace.Enumerators.DataType.Float, DataType.Float },
                { PRIDETIX.SqlRace.Enumerators.DataType.TripleFloat, DataType.TripleFloat },
                { PRIDETIX.SqlRace.Enumerators.DataType.Double, DataType.Double },
            };

        /// <summary>
        /// Types missing from the map give the default enum value.
        /// </summary>
        public static PRIDETIX.SqlRace.Enumerators.DataType GetDataType(DataType dataType)
        {
            PRIDETIX.SqlRace.Enumerators.DataType sqlRaceDataType;
            DataTypeConversions.TryGetValue(dataType, out sqlRaceDataType);
            return sqlRaceDataType;
        }

        public static DataType GetDataType(PRIDETIX.SqlRace.Enumerators.DataType sqlRaceDataType)
        {
            DataType atlasDataType;
            SqlRaceDataTypeConversions.TryGetValue(sqlRaceDataType, out atlasDataType);
            return atlasDataType;
        }
    }
}
