using System.Collections.Immutable;

namespace RENVINIX.SqlRace.SsnFileLoader
{
    /// <summary>
    /// Extension methods for manipulating ranges of time.
    /// </summary>
    internal static class TimeRangeExtensions
    {
        /// <summary>
        /// Determines if the container range contains the supplied value.
        /// </summary>
        public static bool Contains(this (long startTicks, long endTicks) container, long value)
        {
            // Both ends are inclusive.
            return value >= container.startTicks && value <= container.endTicks;
        }

        /// <summary>
        /// Determines if the container range contains the supplied range.
        /// </summary>
        public static bool ContainsRange(this (long startTicks, long endTicks) container, (long startTicks, long endTicks) contained)
        {
            return container.startTicks <= contained.startTicks && container.endTicks >= contained.endTicks;
        }

        /// <summary>
        /// Returns the parts of desired lying outside current, with inclusive bounds. For example,
        /// current (10, 20) and desired (5, 25) give (5, 9) and (21, 25).
        /// </summary>
        public static IReadOnlyList<(long startTicks, long endTicks)> RangesMissingFrom(this (long startTicks, long endTicks) current, (long startTicks, long endTicks) desired)
        {
            if (current.ContainsRange(desired))
            {
                // A shared empty list, so nothing is allocated when desired is already covered.
                return ImmutableList<(long startTicks, long endTicks)>.Empty;
            }

            // There are at most two gaps, one before current and one after.
            var ranges = new List<(long startTicks, long endTicks)>(2);

            if (desired.startTicks < current.startTicks)
            {
                ranges.Add((desired.startTicks, current.startTicks - 1));
            }

            if (desired.endTicks > current.endTicks)
            {
                ranges.Add((current.endTicks + 1, desired.endTicks));
            }

            return ranges;
        }
    }
}
