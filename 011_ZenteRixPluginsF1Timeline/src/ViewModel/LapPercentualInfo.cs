using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenteRix.Plugins.F1Timeline.ViewModel
{
    /// <summary>
    /// Position of a lap start as a share of the timeline, with flags for a gap before it and the
    /// start of a new session.
    /// </summary>
    internal struct LapPercentualInfo
    {
        public double LapPercentual { get; set; }
        public bool HasGapBefore { get; set; }
        public bool IsNewSession { get; internal set; }
    }

    internal static class LapPercentualInfoExtensions
    {
        /// <summary>
        /// Tries to get the lap percentual range if index corresponds to an absolute lap start, and is not pointing before the last lap start.
        /// </summary>
        /// <param name="start">Start of the lap start absolute percentual time for a lap.</param>
        /// <param name="end">End of the lap start absolute percentual time for a lap.</param>
        public static bool TryGetLapPercentualRange(this IList<LapPercentualInfo> lapStartPercentages, int index, out double start, out double end)
        {
            start = double.NaN;
            end = double.NaN;

            // -1 is the not-found index; an empty list has no lap to return.
            if (index == -1 || lapStartPercentages.Count <= 0)
                return false;

            start = lapStartPercentages[index].LapPercentual;

            // The last entry has no following lap start, so only start is set and false is
            // returned.
            if (index + 1 > lapStartPercentages.Count - 1)
                return false;

            // The end of a lap is the start of the next entry.
            end = lapStartPercentages[index + 1].LapPercentual;

            return true;
        }
    }
}
