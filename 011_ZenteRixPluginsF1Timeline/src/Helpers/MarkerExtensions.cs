/*
 * Extension helpers for marker intervals: duration, a custom-marker check and point tests, where a
 * missing timestamp means an open end.
 */
namespace ZenteRix.Plugins.F1Timeline.Helpers
{
    using Api.Data;
    using Properties;

    public static class MarkerExtensions
    {
        public static long Range(this IInterval marker)
        {
            if (!marker.StartTimestamp.HasValue || !marker.EndTimestamp.HasValue)
            {
                // An open interval reports long.MaxValue, so a smallest-range search such as MinBy
                // prefers markers with both ends set.
                return long.MaxValue;
            }

            return marker.EndTimestamp.Value - marker.StartTimestamp.Value;
        }

        public static bool IsCustomMarker(this IMarker marker)
        {
            return marker.MarkerType == Resources.CustomMarkerType;
        }

        public static bool IsPointExactMatch(this IInterval marker, long point)
        {
            return point == marker.StartTimestamp && point == marker.EndTimestamp;
        }

        public static bool IsPointInRange(this IInterval marker, long point)
        {
            // Missing bounds become the extreme long values, so the test is inclusive and
            // unbounded on that side.
            var start = marker.StartTimestamp ?? long.MinValue;
            var end = marker.EndTimestamp ?? long.MaxValue;

            return point >= start && point <= end;
        }
    }
}
