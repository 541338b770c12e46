/*
 * Copies up to numberOfSamples parameter values into caller arrays after resetting them: data and
 * time become zero and every status becomes Sample, so positions beyond the copy keep those
 * values. Each array takes the smallest of source length, target length and numberOfSamples. For
 * example, 5 requested with 3 in the source and 10 slots copies 3 and leaves 7 reset.
 */
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Extensions;

internal static class ParameterValuesExtensions
{
    public static void CopyToArrays(this ParameterValuesBase parameterValues, int numberOfSamples,
        double[] data, DataStatusType[] status, long[] time)
    {
        Array.Clear(data, 0, data.Length);
        Array.Clear(time, 0, time.Length);

        for(var i=0;i<status.Length;i++)
        {
            status[i] = DataStatusType.Sample;
        }
               
        Array.Copy(parameterValues.Data, data, Math.Min(Math.Min(parameterValues.Data.Length, data.Length), numberOfSamples));                
        Array.Copy(parameterValues.DataStatus, status, Math.Min(Math.Min(parameterValues.DataStatus.Length, status.Length), numberOfSamples));
        Array.Copy(parameterValues.Timestamp, time, Math.Min(Math.Min(parameterValues.Timestamp.Length, time.Length), numberOfSamples));
    }
}
