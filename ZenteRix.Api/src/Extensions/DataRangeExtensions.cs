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
    }
}
