namespace ZenteRix.Plugins.F1Timeline.Helpers
{
    using System.Linq;
    using Api.Data;
    using Api.Data.Sessions;
    using Api.Extensions;
    using Properties;

    /// <summary>
    /// Helper class to determine various measurements based on the composite session parameters
    /// </summary>
    internal class CompositeSessionHelper
    {
        /// <summary>
        /// Calculates time in milliseconds at certain percentage point into given composite session
        /// <remarks>You have to watch out since the method is not checking for overflow or something, the caller should always do the proper check!</remarks>
        /// </summary>
        /// <param name="compositeSession">The composite session</param>
        /// <param name="percentualIntoSession">The percentage point in <see cref="ICompositeSessionController"/>, that should be used for calculation</param>
        /// <returns>The time in milliseconds</returns>
        /// <seealso cref="CalculatePercentagePosition"/>
        public static long GetTimeFromPercentualIntoSession(
            ICompositeSessionController compositeSession,
            double percentualIntoSession)
        {
            var sessionRange = GetSessionRange(compositeSession);

            // With no laps, or before the first lap's start, the time runs on from the session start.
            var timeFromPercentualIntoSession = compositeSession.StartTime + (long) (percentualIntoSession * sessionRange);

            // Copies the laps once, so the loop doesn't enumerate Laps again on each pass.
            var laps = compositeSession.Laps.ToList();
            for (var i = 0; i < laps.Count; i++)
            {
                var lapStartPercentagePosition = CalculatePercentagePosition(laps[i].StartTime, compositeSession, sessionRange);

                // Check if the percentage position is somewhere at the first
                if (percentualIntoSession > lapStartPercentagePosition)
                {
                    var lapStartTime = laps[i].StartTime;
                    var lapStartPercentualIntoLap = percentualIntoSession - lapStartPercentagePosition;
                    timeFromPercentualIntoSession = lapStartTime + (long) (lapStartPercentualIntoLap * sessionRange);
                }

                // Stops at the first lap that starts after the position. This relies on the laps
                // being in start-time order.
                if (lapStartPercentagePosition > percentualIntoSession)
                {
                    break;
                }
            }

            return timeFromPercentualIntoSession;
        }

        /// <summary>
        /// Calculates the complete composite session range
        /// </summary>
        /// <param name="compositeSession">The composite session to calculate the range for</param>
        /// <returns>The number of milliseconds the whole composite session takes</returns>
        public static long GetSessionRange(ICompositeSessionController compositeSession)
        {
            var sessionRange = 0L;
            var previousLapEndTime = compositeSession.StartTime;

            // first get the durations of the laps, then add the time after the last lap, if any
            for (var i = 0; i < compositeSession.Laps.Count; ++i)
            {
                var lap = compositeSession.Laps[i];
                // An open lap, one with no EndTime, is taken to run to the session end.
                previousLapEndTime = lap.EndTime ?? compositeSession.EndTime;
                sessionRange += previousLapEndTime - lap.StartTime;
            }

            // Adds the tail after the last lap. With no laps previousLapEndTime stays StartTime, so the
            // range is EndTime minus StartTime.
            sessionRange += compositeSession.EndTime - previousLapEndTime;

            return sessionRange;
        }

        /// <summary>
        /// Calculate the percentage position based on the given time synced into the composite session
        /// </summary>
        /// <param name="time">the time (in milliseconds) for which the position is calculated</param>
        /// <param name="compositeSession">The composite session controller object for which the calculation is done</param>
        /// <param name="sessionRange">The time range of the composite session</param>
        /// <returns>The percentage position into the composite session</returns>
        public static double CalculatePercentagePosition(long time, ICompositeSessionController compositeSession, long sessionRange)
        {
            var laps = CalculateLapsGap(compositeSession, time);
            // Gap time between laps up to this time is removed, so positions follow the joined lap
            // timeline. Example: start 0, range 100, a 20 ms gap before time 70 gives
            // (70-20-0)/100 = 0.5. A sessionRange of 0 gives Infinity or NaN, not an exception.
            return (double)(time - laps - compositeSession.StartTime) / sessionRange;
        }

        /// <summary>
        /// Calculates the gap period (in milliseconds) between composite session timeline laps due to some lap duration
        /// </summary>
        /// <param name="compositeSession">The composite session controller object for which the calculation is done</param>
        /// <param name="time">the time (in milliseconds) for which the position is calculated</param>
        /// <returns>The time/(track span) in milliseconds</returns>
        public static long CalculateLapsGap(ICompositeSessionController compositeSession, long time)
        {
            var trackSpan = 0L;
            ILap lastLap = null;

            foreach (var lap in compositeSession.Laps)
            {
                if (lap.StartTime > time) break; // we can assume those laps are ordered

                // Only positive gaps count; overlapping or touching laps add nothing. When lastLap
                // has no EndTime the comparison is false, so no gap is added.
                if (lastLap != null && lap.StartTime > lastLap.EndTime)
                {
                    trackSpan += lap.StartTime - (long) lastLap.EndTime;
                }

                lastLap = lap;
            }

            return trackSpan;
        }

        public static void CalculateTimedLapsStartAndEndTimes(ICompositeSessionController compositeSession, out long startTime, out long endTime)
        {
            if (compositeSession.Laps == null || compositeSession.Laps.Count == 0)
            {
                startTime = compositeSession.StartTime;
                endTime = compositeSession.EndTime;
                return;
            }

            // Both indices default to 0, so when no lap is significant the range falls back to the
            // first lap.
            var firstTimedLap = 0;
            var lastTimedLap = 0;
            var firstFound = false;

            var i = 0;
            foreach (var lap in compositeSession.Laps)
            {
                // We want to exclude the non-timed laps
                if (lap.IsSignificantLap)
                {
                    if (!firstFound) // mark the first one
                    {
                        firstFound = true;
                        firstTimedLap = i;
                    }

                    lastTimedLap = i;
                }

                i++;
            }

            startTime = compositeSession.Laps[firstTimedLap].StartTime;
            // An open last timed lap is taken to end at the session end.
            endTime = compositeSession.Laps[lastTimedLap].EndTime ?? compositeSession.EndTime;
        }

        public static void CalculateFastestLapStartAndEndTimes(ICompositeSessionController compositeSession, out long? startTime, out long? endTime)
        {
            // Picks the shortest fastest-lap marker. Markers without both timestamps have Range()
            // = long.MaxValue, so they lose to any complete marker. With no such marker, both
            // outputs are null.
            var fastestLap = compositeSession.Markers.Select(s => s.Item1).Where(s => s.IsFastestLap()).MinBy(s => s.Range());
            startTime = fastestLap?.StartTimestamp;
            endTime = fastestLap?.EndTimestamp;
        }

        public static string CurrentRangeSelectorSelected(ICompositeSessionController compositeSession, long point)
        {
            if (compositeSession == null || !compositeSession.IsPrimary) return null;

            var timebase = compositeSession.Timebase;
            var sessionStart = compositeSession.StartTime;
            var sessionEnd = compositeSession.EndTime;
            CalculateTimedLapsStartAndEndTimes(compositeSession, out var timedLapsStart, out var timedLapsEnd);
            CalculateFastestLapStartAndEndTimes(compositeSession, out var fastestLapStart, out var fastestLapEnd);

            // This is null when there is no fastest-lap marker, so point == midpoint is false in
            // that case and the .Value reads on the next check are not reached.
            var midpoint = fastestLapStart + ((fastestLapEnd - fastestLapStart) / 2);

            var sessionRangeSelectorStart = sessionStart + ((sessionEnd - sessionStart) / 2);
            var timeLapsRangeSelectorStart = timedLapsStart + ((timedLapsEnd - timedLapsStart) / 2);

            // The checks run in order fastest, all, timed, so when several ranges share a midpoint
            // the earlier title wins. Integer halving rounds down, e.g. start 0 and end 5 give 2.
            if (point == midpoint && timebase.IsEqualTo(fastestLapStart.Value, fastestLapEnd.Value)) return Resources.FastestLapTitle;
            if (point == sessionRangeSelectorStart && timebase.IsEqualTo(sessionStart, sessionEnd)) return Resources.AllLapsTitle;
            if (point == timeLapsRangeSelectorStart && timebase.IsEqualTo(timedLapsStart, timedLapsEnd)) return Resources.TimedLapsTitle;

            return null;
        }
    }
}
