/*
 * Reads one column from a data reader and returns the type's default when it holds DBNull.
 */
using System.Data;

namespace PRIDETIX.SqlRace.Domain.Repositories
{
    internal static class DalHelpers
    {
        public static T? GetValueForField<T>(this IDataReader reader, int ordinalId)
        {
            return reader.IsDBNull(ordinalId) == true ? default : (T)reader[ordinalId];
        }
    }
}
