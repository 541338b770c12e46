using System.Collections.Generic;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.Extensions
{
    public static class SessionControllerExtensions
    {
        /// <summary>
        /// Whether the time ranges of two of the sessions overlap.
        /// </summary>
        public static bool ContainIntersections(this IReadOnlyList<ISessionController> sessions)
        {
            for (var i = 0; i < sessions.Count; i++)
            {
                for (var j = i + 1; j < sessions.Count; j++)
                {
                    // The comparisons are strict, so sessions that only touch, one ending where
                    // the next starts, do not count. An empty or single-item list gives false.
                    if (sessions[i].StartTime < sessions[j].EndTime && sessions[j].StartTime < sessions[i].EndTime)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
