/*
 * Typed readers over IDataReader and SqlDataReader columns that replace database nulls with a
 * fixed fallback. The nullable variants return null, and the rest return the type's default, an
 * empty string, DateTime.MinValue, Guid.Empty or a null array. Index-based methods test IsDBNull
 * first, while name-based ones compare the value with DBNull.Value. Numeric reads by index go
 * through Convert, so any convertible column type is accepted and values out of range throw
 * OverflowException.
 */
using System.Data;
using System.Data.SqlClient;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Extensions
{
    internal static class DataAccessExtensions
    {
        public static long? GetNullableLongValue(this IDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
            {
                return null;
            }

            return Convert.ToInt64(reader[index]);
        }

        public static uint? GetNullableUintValue(this IDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
            {
                return null;
            }

            return Convert.ToUInt32(reader[index]);
        }

        public static short? GetNullableShortValue(this IDataReader reader, int index)
        {
            if (reader.IsDBNull(index))
            {
                return null;
            }

            return Convert.ToInt16(reader[index]);
        }

        /// <summary>
        /// A null column reads as 0, which cannot be told apart from a stored 0. The nullable
        /// readers keep that difference.
        /// </summary>
        public static int GetIntValue(this IDataReader reader, int index)
        {
            return reader.IsDBNull(index) ? default : Convert.ToInt32(reader[index]);
        }

        public static uint GetUIntValue(this IDataReader reader, int index)
        {
            return reader.IsDBNull(index) ? default : Convert.ToUInt32(reader[index]);
        }

        public static DataStatusType GetDataStatusType(this IDataReader reader, int index)
        {
            // The column is turned into its string form and parsed as an enum member name or a
            // numeric string, for example "1". An unknown name throws ArgumentException, while a
            // numeric string parses even if no member has that value.
            return reader.IsDBNull(index) ? default : (DataStatusType)Enum.Parse(typeof(DataStatusType), Convert.ToString(reader[index]));
        }

        public static long GetLongValue(this IDataReader reader, int index)
        {
            return reader.IsDBNull(index) ? default : Convert.ToInt64(reader[index]);
        }

        public static double GetDoubleValue(this IDataReader reader, int index)
        {
            return reader.IsDBNull(index) ? default : Convert.ToDouble(reader[index]);
        }

        public static int GetByteValue(this IDataReader reader, int index)
        {
            // Convert.ToByte makes values above 255 throw OverflowException, even though the
            // result is returned widened to int.
            return reader.IsDBNull(index) ? default : Convert.ToByte(reader[index]);
        }

        public static string GetStringValue(this IDataReader reader, int index)
        {
            return reader.IsDBNull(index) ? string.Empty : reader[index].ToString();
        }

        public static DateTime GetDateValue(this IDataReader reader, int index)
        {
            // Direct cast: the column must already hold a DateTime, otherwise InvalidCastException
            // is thrown.
            return reader.IsDBNull(index) ? DateTime.MinValue : (DateTime)reader[index];
        }

        public static string GetStringValue(this IDataReader reader, string columnName)
        {
            var value = reader[columnName];
            return value != DBNull.Value ? value.ToString() : string.Empty;
        }

        public static int GetIntValue(this IDataReader reader, string columnName)
        {
            var value = reader[columnName];
            // Unboxing cast: the column must be exactly an int. A smallint or bigint value throws
            // InvalidCastException, unlike the index-based overload, which uses Convert.
            return value != DBNull.Value ? (int)value : default;
        }

        public static Guid GetGuidValue(this SqlDataReader reader, string columnName)
        {
            // The column is looked up by name twice: once to test for DBNull, then by ordinal to
            // read the typed SqlGuid.
            return reader[columnName] != DBNull.Value ? reader.GetSqlGuid(reader.GetOrdinal(columnName)).Value : Guid.Empty;
        }

        public static byte[] GetByteArray(this SqlDataReader reader, string columnName)
        {
            // A database null gives null rather than an empty array.
            return reader[columnName] != DBNull.Value ? reader.GetSqlBinary(reader.GetOrdinal(columnName)).Value : null;
        }
    }
}
