/*
 * Derives lap figures for a composite session: the signed gap to the fastest lap in seconds, a
 * minutes:seconds text for a lap time, the lap index under a position given as a fraction of the
 * session, and whether a fraction lies before the first or after the last lap. Times are treated
 * as nanoseconds when turned into seconds. FindSelectedLapInSession uses the gap-adjusted range
 * from CompositeSessionHelper, while the before/after checks divide by the plain start-to-end
 * span.
 */
namespace ZenteRix.Plugins.F1Timeline.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Api.Data;
    using Api.Data.Sessions;

    internal static class LapHelper
    {
        internal static double CalculateLapTimeDeltaToFastestInSecs(ICompositeSessionController session, ILap currentLap)
        {
            var deltaAgainstFastestLap = 0.0d;

            // With no laps the delta is reported as zero without looking up a fastest lap.
            if (session.Laps == null || session.Laps.Count == 0)
            {
                return deltaAgainstFastestLap;
            }

            // Figure out the time offset between this lap and the fastest lap
            var fastestLap = session.GetFastestLap();
            if (fastestLap != null)
            {
                // convert nanoSeconds to Seconds
                var deltaLapTime = currentLap.LapTime - fastestLap.LapTime;
                // Positive means slower than the fastest lap; for example 90,500,000,000 minus
                // 90,000,000,000 gives 0.5 seconds. If no fastest lap is found the result stays 0.
                deltaAgainstFastestLap = (double) deltaLapTime / 1000000000;
            }

            return deltaAgainstFastestLap;
        }

        internal static string ConvertLapTimeToString(long lapTime, bool showHours, bool showMilliSeconds)
        {
            // Arbitrary day doesn't matter here
            var today = DateTime.Today;
            // The time is added as seconds to midnight so its Minute, Second and Millisecond parts
            // can be read; 83,456,000,000 gives "01:23.456" with milliseconds and without hours.
            var laptimeSpan = today.AddSeconds(lapTime / 1000000000.0d);

            var lapTimeString = string.Empty;

            if (showHours)
            {
                lapTimeString = laptimeSpan.Hour + ":";
            }

            // the minutes are always included
            lapTimeString = lapTimeString + laptimeSpan.Minute.ToString("D2") + ":";

            // the seconds are always included, too
            lapTimeString = lapTimeString + laptimeSpan.Second.ToString("D2");

            if (showMilliSeconds)
            {
                lapTimeString = lapTimeString + "." + laptimeSpan.Millisecond.ToString("D3");
            }

            return lapTimeString;
        }

        internal static int FindSelectedLapInSession(ICompositeSessionController session,
            double selectedPositionPercentageIntoSession)
        {
            var selectedLapIndex = -1;

            if (session.Laps == null || session.Laps.Count == 0)
            {
                return selectedLapIndex;
            }

            var sessionRange = CompositeSessionHelper.GetSessionRange(session);

            for (var index = 0; index < session.Laps.Count; index++)
            {
                var percentagePosition = CompositeSessionHelper.CalculatePercentagePosition(session.Laps[index].StartTime, session, sessionRange);
                // Keeps the last lap whose start lies strictly before the selection and stops at
                // the first lap starting after it; with starts at 0.1, 0.4 and 0.7, a selection of
                // 0.5 gives 1, and one at or before 0.1 gives -1.
                if (selectedPositionPercentageIntoSession > percentagePosition)
                {
                    selectedLapIndex = index;
                }

                if (percentagePosition > selectedPositionPercentageIntoSession)
                {
                    break;
                }
            }

            return selectedLapIndex;
        }

        /// <summary>
        /// sessionLaps must not be empty and its last lap must have an EndTime, because Last() and
        /// Value are used.
        /// </summary>
        internal static bool IsCurrentSessionPercentageAfterLastLap(
            IReadOnlyList<ILap> sessionLaps,
            double sessionStartTime,
            double sessionEndTime,
            double selectedPositionPercentageIntoSession)
        {
            // Get range of lap timeline
            var lapTimeLine = sessionLaps.Last().EndTime - sessionStartTime;
            var lastLapPercentageInSession = (double)lapTimeLine.Value / (sessionEndTime - sessionStartTime);

            return selectedPositionPercentageIntoSession > lastLapPercentageInSession;
        }

        internal static bool IsCurrentSessionPercentageBeforeFirstLap(
            IReadOnlyList<ILap> sessionLaps,
            double sessionStartTime,
            double sessionEndTime,
            double selectedPositionPercentageIntoSession)
        {
            // Get range of lap timeline
            var firstLapPercentageInSession =
                (sessionLaps[0].StartTime - sessionStartTime) / (sessionEndTime - sessionStartTime);

            return selectedPositionPercentageIntoSession < firstLapPercentageInSession;
        }
    }
}
