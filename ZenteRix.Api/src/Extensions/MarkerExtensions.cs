using System.Linq;
using ZenteRix.Api.Data;

namespace ZenteRix.Api.Extensions
{
    public static class MarkerExtensions
    {
        /// <summary>
        /// Whether the marker spans a range (it has a start and a later end) rather than a point.
        /// </summary>
        public static bool IsOfRangeType(this IMarker marker)
        {
            return marker.StartTimestamp.HasValue && marker.EndTimestamp.HasValue && marker.EndTimestamp.Value != marker.StartTimestamp.Value;
        }

        /// <summary>
        /// Whether the marker is the fastest lap: it carries the property "isFastestLap" with the value "true".
        /// </summary>
        public static bool IsFastestLap(this IMarker marker)
        {
            return marker.Properties != null &&
                   marker.Properties.Any(p => p.Name == "isFastestLap" && string.Equals(p.Value, "true", System.StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The marker's duration (end - start, ns) when it has both.
        /// </summary>
        public static bool TryGetDuration(this IMarker marker, out long duration)
        {
            if (marker.StartTimestamp.HasValue && marker.EndTimestamp.HasValue)
            {
                duration = marker.EndTimestamp.Value - marker.StartTimestamp.Value;
                return true;
            }

            duration = 0;
            return false;
        }
    }
}
