using ZenteRix.Api.Data;

namespace ZenteRix.Api.Extensions
{
    public static class DataRangeExtensions
    {
        /// <summary>
        /// Whether the range starts and ends at these times.
        /// </summary>
        public static bool IsEqualTo(this IDataRange range, long start, long end)
        {
            return range != null && range.Start == start && range.End == end;
        }

        /// <summary>
        /// Whether the lap shares some time with the range (a lap with no end yet runs on).
        /// </summary>
        public static bool Overlaps(this IDataRange range, ILap lap)
        {
            return lap.StartTime <= range.End && (lap.EndTime ?? long.MaxValue) >= range.Start;
        }
    }
}
