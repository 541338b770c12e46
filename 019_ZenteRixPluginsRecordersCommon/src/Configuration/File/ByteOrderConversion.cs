/*
 * Maps byte-order names from configuration files to SQL Race byte order types, keyed by the
 * Programmatic.ByteOrder member names: "MsbFirst" gives BigEndian and "MsbLast" gives
 * LittleEndian.
 */
namespace ZenteRix.Plugins.Recorders.Common.Configuration.File
{
    using System.Collections.Generic;
    using PRIDETIX.SqlRace.Enumerators;

    internal static class ByteOrderConversion
    {
        private static readonly Dictionary<string, ByteOrderType> ByteOrderConversions;

        static ByteOrderConversion()
        {
            Dictionary<string, ByteOrderType> dictionary = new Dictionary<string, ByteOrderType>();
            string key = Programmatic.ByteOrder.MsbFirst.ToString();
            dictionary[key] = ByteOrderType.BigEndian;
            string str2 = Programmatic.ByteOrder.MsbLast.ToString();
            dictionary[str2] = ByteOrderType.LittleEndian;
            ByteOrderConversions = dictionary;
        }

        public static ByteOrderType GetByteOrderType(string byteOrderName)
        {
            // Any other name, including "MsbUndefined", leaves the default ByteOrderType; a null
            // name makes TryGetValue throw.
            ByteOrderConversions.TryGetValue(byteOrderName, out ByteOrderType type);
            return type;
        }
    }
}
