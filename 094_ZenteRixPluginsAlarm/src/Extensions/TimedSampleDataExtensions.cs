/*
 * Filters and scans timed sample lists for alarm evaluation: which points come after a start time,
 * and which point is the last active one.
 */
using System.Diagnostics.CodeAnalysis;
using ZenteRix.Api.Extensions;
using ZenteRix.Plugins.Alarm.Models;
using SELNEVO.Core;

namespace ZenteRix.Plugins.Alarm.Extensions;

internal static class TimedSampleDataExtensions
{
    public static IList<TimedSampleData> GetConsideredDataPoints(this IReadOnlyList<TimedSampleData> timedDatas, long startTime)
    {
        List<TimedSampleData> consideredPoints = new List<TimedSampleData>(timedDatas.Count);
        for (int i = 0; i < timedDatas.Count; i++)
        {
            // Keeps points strictly after startTime whose status has the Sample flag; the Data ==
            // Data test drops NaN values.
            if (timedDatas[i].TimeNs > startTime && timedDatas[i].Data == timedDatas[i].Data && timedDatas[i].DataStatus.HasBitFlag(DataStatusType.Sample))
            {
                consideredPoints.Add(timedDatas[i]);
            }
        }

        return consideredPoints;
    }

    /// <summary>
    /// Scans from the end for the first point whose Data is not below 1, so NaN counts as active.
    /// An empty or all-below-1 list returns false with null.
    /// </summary>
    public static bool TryGetLastActive(this IReadOnlyList<TimedSampleData> data, [MaybeNullWhen(false)]out TimedSampleData lastActive)
    {
        lastActive = null;
        for (int i = data.Count - 1; i >= 0; i--)
        {
            if (!(data[i].Data < 1))
            {
                lastActive = data[i];
                return true;
            }
        }

        return false;
    }
}
