using System;
using System.Linq;
using System.Reactive.Concurrency;

using ZenteRix.Api;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;

namespace ZenteRix.Plugins.F1Timeline.Helpers
{
    internal class TimebaseHelper
    {
        /// <summary>
        /// With no laps, the whole session range is shown; otherwise the fastest lap is shown, and
        /// nothing moves if it is missing or has no end time.
        /// </summary>
        internal static void MoveToFastestLap(IDispatcherSchedulerProvider schedulerProvider, ICompositeSessionController session, Action postOperation = null)
        {
            if (session.Laps == null || session.Laps.Count == 0)
            {
                MoveSessionTimebase(schedulerProvider, session, session.StartTime, session.EndTime, postOperation);
                return;
            }

            var fastestLap = session.GetFastestLap();
            if (fastestLap != null && fastestLap.EndTime != null)
            {
                long startTime = fastestLap.StartTime;
                long endTime = fastestLap.EndTime.Value;
                MoveSessionTimebase(schedulerProvider, session, startTime, endTime, postOperation);
            }
        }

        /// <summary>
        /// Moves to current lap or timebase.
        /// </summary>
        /// <param name="schedulerProvider">The scheduler provider.</param>
        /// <param name="session">The session.</param>
        /// <param name="moveToPrevious">if set to <c>true</c> [move to previous].</param>
        /// <param name="moveToNext">if set to <c>true</c> [move to next].</param>
        /// <param name="postOperation">The post operation.</param>
        internal static void MoveToLapOrTimebase(IDispatcherSchedulerProvider schedulerProvider
            , ICompositeSessionController session
            , bool moveToPrevious
            , bool moveToNext
            , Action postOperation = null)
        {
            // Every lap move is relative to the lap list, so with no laps the call does nothing,
            // even for the cursor-lap case.
            if (session.Laps == null || session.Laps.Count == 0)
            {
                return;
            }

            long timebaseStartTime = session.Timebase.Start;
            long timebaseEndTime = session.Timebase.End;

            // With neither direction set, the view jumps to the lap under the cursor instead of
            // stepping.
            if (MoveToCurrentLap(moveToPrevious, moveToNext))
            {
                GoToCurrentSelectedLap(session, schedulerProvider, postOperation);
                return;
            }

            // When the view matches a lap exactly, it steps to the neighbouring whole lap; at the
            // first or last lap it stays put but still returns.
            for (int lapIndex = 0; lapIndex < session.Laps.Count; lapIndex++)
            {
                ILap lap = session.Laps[lapIndex];
                // If a lap is selected
                if (lap.StartTime == timebaseStartTime && lap.EndTime == timebaseEndTime)
                {
                    // Highlight the previous lap and Set to previous lap
                    if (moveToPrevious && lapIndex > 0)
                    {
                        // The null-forgiving operator assumes every lap before the last has an end
                        // time.
                        MoveSessionTimebase(schedulerProvider, session, session.Laps[lapIndex - 1].StartTime, session.Laps[lapIndex - 1].EndTime!.Value, postOperation);
                    }
                    // Highlight the next lap and Set the next lap
                    if (moveToNext && lapIndex < session.Laps.Count - 1)
                    {
                        MoveSessionTimebase(schedulerProvider, session, session.Laps[lapIndex + 1].StartTime, session.Laps[lapIndex + 1].EndTime!.Value, postOperation);
                    }
                    return;
                }
            }

            long sessionEndTime = session.EndTime;
            long timebaseDuration = timebaseEndTime - timebaseStartTime;

            // No previous movement when the start time is within the first lap
            if (moveToPrevious && timebaseStartTime < session.Laps.First().EndTime)
            {
                return;
            }
            // No next movement when the end time is beyond the start of the last lap
            if (moveToNext && timebaseEndTime > session.Laps.Last().StartTime)
            {
                return;
            }

            long offsetFromStart = 0;
            int curLapIndex = -1;

            // Stops one short so Laps[lapIndex + 1] stays in range; the last lap is checked
            // separately below.
            for (int lapIndex = 0; lapIndex < session.Laps.Count - 1; lapIndex++)
            {
                if (timebaseStartTime >= session.Laps[lapIndex].StartTime && timebaseStartTime < session.Laps[lapIndex + 1].StartTime)
                {
                    // The view start is kept at the same offset into the target lap, e.g. start
                    // 130 in a lap starting at 100 gives offset 30, so the next lap starting at
                    // 190 gives start 220.
                    offsetFromStart = timebaseStartTime - session.Laps[lapIndex].StartTime;
                    curLapIndex = lapIndex;
                    break;
                }
            }

            if (curLapIndex == -1)
            {
                // it is possible that we are viewing the last lap
                ILap lastLap = session.Laps.Last();
                if (timebaseStartTime >= lastLap.StartTime && (lastLap.EndTime == null || timebaseStartTime < lastLap.EndTime))
                {
                    // We are viewing the last Lap
                    offsetFromStart = timebaseStartTime - lastLap.StartTime;
                    curLapIndex = session.Laps.Count - 1;
                }
            }

            if (moveToPrevious)
            {
                if (curLapIndex < 1)
                {
                    return;
                }
                // to {1} front position
                long newStartTime = session.Laps[curLapIndex - 1].StartTime + offsetFromStart;
                // The view keeps its width, so the end is the new start plus the old duration.
                long newEndTime = newStartTime + timebaseDuration;
                MoveSessionTimebase(schedulerProvider, session, newStartTime, newEndTime, postOperation);
            }
            else if (moveToNext)
            {
                // to {1} back position
                long newStartTime = session.Laps[curLapIndex + 1].StartTime + offsetFromStart;
                long newEndTime = newStartTime + timebaseDuration;
                // Stepping forward is skipped if the shifted range would run past the session end;
                // stepping back has no such check.
                if (newEndTime <= sessionEndTime)
                {
                    MoveSessionTimebase(schedulerProvider, session, newStartTime, newEndTime, postOperation);
                }
            }
        }

        /// <summary>
        /// Goes to current selected lap.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="schedulerProvider">The scheduler provider.</param>
        /// <param name="postOperation">The post operation.</param>
        private static void GoToCurrentSelectedLap(ICompositeSessionController session, IDispatcherSchedulerProvider schedulerProvider, Action postOperation)
        {
            for (int i = 0; i < session.Laps.Count; i++)
            {
                // A lap holds the cursor when its start is before the point and its end is at or
                // after it; a lap with no end never matches, and if no lap matches nothing moves.
                if (session.Laps[i].StartTime < session.Point && session.Laps[i].EndTime >= session.Point)
                {
                    MoveSessionTimebase(schedulerProvider, session, session.Laps[i].StartTime, session.Laps[i].EndTime!.Value, postOperation, isMoveToCursorLap: true);
                    return;
                }
            }
        }

        /// <summary>
        /// Moves to current lap.
        /// </summary>
        /// <param name="moveToPrevious">if set to <c>true</c> [move to previous].</param>
        /// <param name="moveToNext">if set to <c>true</c> [move to next].</param>
        private static bool MoveToCurrentLap(bool moveToPrevious, bool moveToNext)
        {
            return !moveToNext && !moveToPrevious;
        }


        /// <summary>
        /// Moves the session timebase.
        /// </summary>
        /// <param name="schedulerProvider">The scheduler provider.</param>
        /// <param name="session">The session.</param>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="postOperation">The post operation.</param>
        /// <param name="isMoveToCursorLap">When true, the session point is left unchanged.</param>
        private static void MoveSessionTimebase(IDispatcherSchedulerProvider schedulerProvider, ICompositeSessionController session, long startTime, long endTime, Action postOperation, bool isMoveToCursorLap = false)
        {
            // Midpoint of the new range, e.g. 100 to 200 gives 150; integer division rounds toward
            // zero.
            long point = startTime + (endTime - startTime) / 2;

            // The timebase and point are set on the task pool, so postOperation runs after both
            // and not before this method returns.
            schedulerProvider.TaskPool.Schedule(() =>
            {
                session.SetTimebase(startTime, endTime, true);

                // Moving to the lap under the cursor keeps the cursor where it was instead of
                // centring it.
                if (isMoveToCursorLap)
                {
                    // Invoke the post operation without setting the session point
                    postOperation?.Invoke();
                }
                else
                {
                    session.SetPoint(point, false);
                    postOperation?.Invoke();
                }
            });
        }
    }
}
