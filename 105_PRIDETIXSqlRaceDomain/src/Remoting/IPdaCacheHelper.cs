/*
 * Declares uncached sample reads into ref value, status and time arrays, plus an optional
 * time-range lookup.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Remoting
{
    internal interface IPdaCacheHelper
    {
        int GetSamplesNoCache(int maximumNumberOfSamples, ref double[] data, ref DataStatusType[] status, ref long[] time, StepDirection stepDirection, long startTimestamp, long? endTimestamp);
        TimeRange? GetTimeRange();
    }
}
