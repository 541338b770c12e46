using System.Collections.Generic;
using SELNEVO.Core;
using ZenteRix.Api.Data;

namespace ZenteRix.Api.Data.ParameterDataAccess
{
    /// <summary>
    /// Reads one parameter's data over a composite session from a current time, forwards or backwards.
    /// </summary>
    public interface ICompositePdaAdapter
    {
        void GetNextData(int numberOfSamples, SampleMode sampleMode, bool interpolate, out double[] data, out DataStatusType[] status);

        /// <summary>
        /// The values at the times: the value there (held or interpolated) in Data, and the first value and the maximum
        /// within each time's interval (up to the next time) in DataFirst and DataMax.
        /// </summary>
        ParameterValues GetNextData(long[] timestamps, SampleMode sampleMode, bool interpolate);

        ParameterValues GetNextSamples(int numberOfSamples);

        ParameterValues GetNextSamples(long endTime);

        ParameterValues GetPreviousSamples(int numberOfSamples);

        /// <summary>
        /// The samples between the times.
        /// </summary>
        ParameterValues GetSamples(DerivedValueNotation notation, long startTime, long endTime);

        /// <summary>
        /// The estimated sample count between the times, by session of the composite session (null when unknown).
        /// </summary>
        IReadOnlyDictionary<SessionKey, long?> GetSamplesCountEstimate(long startTime, long endTime);

        void GoTo(long time);

        void SetSampleIncrement(long sampleIncrement);

        void GetDataStatistics(long startTime, long duration, StatisticOption statisticOptions, bool weightedStatistics,
            out double min, out double max, out double mean, out double rms, out double stdDev, out long minTime, out long maxTime,
            out DataStatusType minStatus, out DataStatusType maxStatus, out double numerator, out double denominator,
            out int validDataCount, out ILap lap, out double singleMean, out double singleStdDev, out double positiveMean,
            out double positiveStdDev, out double negativeMean, out double negativeStdDev, out double lowMean, out double lowStdDev);
    }
}
