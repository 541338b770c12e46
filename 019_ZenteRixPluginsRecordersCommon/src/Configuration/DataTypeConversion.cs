/*
 * Translates between the recorder's DataType and the storage data type in both directions, using
 * two lookup tables chosen by overload on the parameter type. The tables are not inverses: LLong
 * and STRING have forward entries only, so a round trip turns LLong into Double and STRING into
 * UInt. A value missing from a table converts to the target enum's default value rather than
 * failing.
 */
using System.Collections.Generic;


namespace ZenteRix.Plugins.Recorders.Common.Configuration
{
    static class DataTypeConversion
    {
        /// <summary>
        /// Forward table, read by ConfigurationProcessBase.AddChannel when it builds each channel.
        /// </summary>
        private static readonly Dictionary<DataType, PRIDETIX.SqlRace.Enumerators.DataType> DataTypeConversions =
            new Dictionary<DataType, PRIDETIX.SqlRace.Enumerators.DataType>
            {
                { DataType.Packed, PRIDETIX.SqlRace.Enumerators.DataType.Unsigned8Bit },
                { DataType.Char, PRIDETIX.SqlRace.Enumerators.DataType.Signed8Bit },
                { DataType.UShort, PRIDETIX.SqlRace.Enumerators.DataType.Unsigned16Bit },
                { DataType.Short, PRIDETIX.SqlRace.Enumerators.DataType.Signed16Bit },
                { DataType.UInt, PRIDETIX.SqlRace.Enumerators.DataType.Unsigned32Bit },
                { DataType.Int, PRIDETIX.SqlRace.Enumerators.DataType.Signed32Bit },
                // A 64-bit value is carried in the one 64-bit channel type, written as a double; it reads back as Double.
                { DataType.LLong, PRIDETIX.SqlRace.Enumerators.DataType.Double },
                { DataType.Float, PRIDETIX.SqlRace.Enumerators.DataType.FloatingPoint32Bit },
                { DataType.TripleFloat, PRIDETIX.SqlRace.Enumerators.DataType.TripleFloatingPoint32Bit },
                { DataType.Double, PRIDETIX.SqlRace.Enumerators.DataType.Double },
                // A text value is carried as the 32-bit unsigned number that its text conversion looks up.
                { DataType.STRING, PRIDETIX.SqlRace.Enumerators.DataType.Unsigned32Bit },
            };

        /// <summary>
        /// Reverse table with one entry for each distinct storage type that the forward table
        /// produces, so Double and Unsigned32Bit each appear once here even though each is the
        /// target of two forward entries.
        /// </summary>
        private static readonly Dictionary<PRIDETIX.SqlRace.Enumerators.DataType, DataType> SqlRaceDataTypeConversions =
            new Dictionary<PRIDETIX.SqlRace.Enumerators.DataType, DataType>
            {
                { PRIDETIX.SqlRace.Enumerators.DataType.Unsigned8Bit, DataType.Packed },
                { PRIDETIX.SqlRace.Enumerators.DataType.Signed8Bit, DataType.Char },
                { PRIDETIX.SqlRace.Enumerators.DataType.Unsigned16Bit, DataType.UShort },
                { PRIDETIX.SqlRace.Enumerators.DataType.Signed16Bit, DataType.Short },
                { PRIDETIX.SqlRace.Enumerators.DataType.Unsigned32Bit, DataType.UInt },
                { PRIDETIX.SqlRace.Enumerators.DataType.Signed32Bit, DataType.Int },
                { PRIDETIX.SqlRace.Enumerators.DataType.FloatingPoint32Bit, DataType.Float },
                { PRIDETIX.SqlRace.Enumerators.DataType.TripleFloatingPoint32Bit, DataType.TripleFloat },
                { PRIDETIX.SqlRace.Enumerators.DataType.Double, DataType.Double },
            };

        public static PRIDETIX.SqlRace.Enumerators.DataType GetDataType(DataType dataType)
        {
            PRIDETIX.SqlRace.Enumerators.DataType sqlRaceDataType;
            DataTypeConversions.TryGetValue(dataType, out sqlRaceDataType);
            return sqlRaceDataType;
        }

        /// <summary>
        /// Only the nine storage types listed in the reverse table give a specific value; any other
        /// returns default(DataType).
        /// </summary>
        public static DataType GetDataType(PRIDETIX.SqlRace.Enumerators.DataType sqlRaceDataType)
        {
            DataType atlasDataType;
            SqlRaceDataTypeConversions.TryGetValue(sqlRaceDataType, out atlasDataType);
            return atlasDataType;
        }
    }
}
