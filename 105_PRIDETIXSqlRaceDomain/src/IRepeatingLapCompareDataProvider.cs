/*
 * Internal source of parameter data for lap comparison. It fills caller arrays by time range and
 * interval, or at given timestamps, as single values, min and max pairs, or
 * MinimumMaximumMeanDouble entries, each with a DataStatusType array. It returns ParameterValues
 * or CompositeStatistics for previous, next or ranged samples.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

namespace PRIDETIX.SqlRace.Domain
{
    internal interface IRepeatingLapCompareDataProvider
    {
        /// <summary>
        /// The arrays are passed by ref, so an implementation may replace them as well as fill
        /// them.
        /// </summary>
        void GetDataForCompare(long startTime, long endTime, long interval, ref double[] data, ref DataStatusType[] dataStatus);
        void GetDataForCompare(long startTime, long endTime, long interval, ref MinimumMaximumMeanDouble[] dataDictionary, ref DataStatusType[] dataStatus);
        void GetDataForCompare(long startTime, long endTime, long interval, ref double[] dataMin, ref double[] dataMax, ref DataStatusType[] dataStatus);
        
        void GetDataForCompare(long[] timestamps, long interval, ref double[] dataMin, ref double[] dataMax, ref DataStatusType[] dataStatus);
        void GetDataForCompare(long[] timestamps, long interval, ref double[] data, ref DataStatusType[] dataStatus);

        ParameterValues GetPreviousSamplesForCompare(long startTime, int numberOfSamples);
        ParameterValues GetNextSamplesForCompare(long startTime, int numberOfSamples);
        ParameterValues GetPreviousSamplesForCompare(long startTime, long endTime);
        CompositeStatistics GetDataStatisticsForCompare(long startTimeStamp, long duration, bool weightStatistics, StatisticOption statisticOption);
        /// <summary>
        /// useRelativeTimes defaults to false and numberOfSamples to null, which leaves the count
        /// unset.
        /// </summary>
        ParameterValues GetSamplesForCompare(long startTime, long endTime, bool useRelativeTimes = false, int? numberOfSamples = default);
    }
}
