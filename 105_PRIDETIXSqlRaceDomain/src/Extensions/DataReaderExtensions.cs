using System.Data;

namespace PRIDETIX.SqlRace.Domain.Extensions
{
    internal static class DataReaderExtensions
    {
        /// <summary>
        /// Advances to the next row across result sets: when the current result set has no more
        /// rows, moves on to the next result set that has one. False once every result set is read.
        /// </summary>
        public static bool ReadAndMoveToNextResult(this IDataReader reader)
        {
            while (!reader.Read())
            {
                if (!reader.NextResult())
                {
                    return false;
                }
            }

            return true;
        }
    }
}
