/*
 * Reports whether any bit of the Sample flag is set in a data status value.
 */
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Extensions
{
    internal static class DataStatusTypeExtensions
    {
        public static bool IsSample(this DataStatusType status)
        {
            return (status & DataStatusType.Sample) > 0;
        }
    }
}
