/*
 * Sums the allocated storage sizes of parts; an empty sequence gives zero.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure;

namespace PRIDETIX.SqlRace.Domain.Extensions;

internal static class SlotExtensions
{
    public static long SumAllocatedStorage(this IEnumerable<IPartBase> parts)
    {
        return parts.Sum(x => x.StorageSizeAllocated);
    }
}
