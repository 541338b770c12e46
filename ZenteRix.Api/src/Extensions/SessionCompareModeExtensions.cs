using System.Collections.Generic;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.Extensions
{
    public static class SessionCompareModeExtensions
    {
        /// <summary>
        /// True for the modes that compare sessions lap by lap.
        /// </summary>
        public static bool IsLapMode(this SessionCompareMode mode)
        {
            return mode == SessionCompareMode.LieUpLaps || mode == SessionCompareMode.CompareLaps;
        }

        /// <summary>
        /// True for the modes that show the fastest lap.
        /// </summary>
        public static bool IsFastestLapMode(this SessionCompareMode mode)
        {
            return mode == SessionCompareMode.FastestLap || mode == SessionCompareMode.FastLap;
        }

        /// <summary>
        /// True for the modes that lay a session against the primary by time over the whole session, not lap by lap.
        /// </summary>
        public static bool IsWholeSessionMode(this SessionCompareMode mode)
        {
            return mode == SessionCompareMode.None || mode == SessionCompareMode.TimeBased || mode == SessionCompareMode.Global;
        }

        /// <summary>
        /// The modes a set of the timeline can be put in (whatever the mode is now).
        /// </summary>
        public static IList<SessionCompareMode> ToList(this SessionCompareMode mode)
        {
            return new List<SessionCompareMode>
            {
                SessionCompareMode.Global,
                SessionCompareMode.FastestLap,
                SessionCompareMode.CurrentLap,
                SessionCompareMode.Custom
            };
        }
    }
}
