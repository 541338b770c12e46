/*
 * Exposes a read-only list of timed sample data as a single result.
 */
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface ITimedSampleDataResult
{
    IReadOnlyList<TimedSampleData> TimedDatas { get; }
}
