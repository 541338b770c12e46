/*
 * Slot settings: cache size, part expiry in milliseconds, two percentages and maximum slot size.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    internal interface ISlotConfiguration
    {
        int CacheSize { get; }
        int PartExpiryInMilliSeconds { get; }
        int PercentageToKeepFree { get; }
        int PercentageToFree { get; }
        int MaximumSlotSize { get; }
    }
}
