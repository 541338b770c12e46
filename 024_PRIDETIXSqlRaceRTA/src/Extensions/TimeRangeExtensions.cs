/*
 * Converts an RTA session time range into a domain time range, and a null range gives null, as the
 * contract annotation states.
 */
using JetBrains.Annotations;
using SELNEVO.RTA.Model;

namespace PRIDETIX.SqlRace.RTA.Extensions;

internal static class TimeRangeExtensions
{
    [ContractAnnotation("null => null; notnull => notnull")]
    public static Domain.TimeRange? ToDomainTimeRange(this SessionTimeRange? rtaTimeRange)
    {
        if (rtaTimeRange == null)
            return null;

        return new Domain.TimeRange(rtaTimeRange.StartTime, rtaTimeRange.EndTime);
    }
}
