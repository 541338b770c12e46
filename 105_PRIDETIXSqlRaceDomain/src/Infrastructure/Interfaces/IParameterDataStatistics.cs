using System;
using System.Linq;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    /// <summary>
    /// Working set of statistics to be calculated from the raw or concrete data.
    /// </summary>
    /// <remarks>
    /// Some string data hangs around from early concepts, it may have a future call for some extended statistics
    /// messaing medthods.. but it won't get the drop any time soon
    /// </remarks>
    public interface IParameterDataStatistics : IEquatable<IParameterDataStatistics>
    {
        /// <summary>
        /// Aggregates are kept as running sums so two sets can be merged by AppendData without the
        /// raw samples.
        /// </summary>
        double AbsoluteMeanValue { get; set; }
        double DeltaValue { get; set; }
        double EndValue { get; set; }
        double GeometricMeanValue { get; set; }
        Lap Lap { get; set; }
        /// <summary>
        /// Status of the sample that gave the maximum.
        /// </summary>
        DataStatusType MaximumStatus { get; set; }
        long MaximumTime { get; set; }
        double MaximumValue { get; set; }
        double MeanValue { get; set; }
        DataStatusType MinimumStatus { get; set; }
        long MinimumTime { get; set; }
        double MinimumValue { get; set; }
        /// <summary>
        /// Counts only the samples that were included; NaNs are counted apart in
        /// NumberOfNansSkipped.
        /// </summary>
        int NumberOfSamples { get; set; }
        int NumberOfNansSkipped { get; set; }
        /// <summary>
        /// Least-squares fit of value against time over the samples.
        /// </summary>
        double RegressionInterceptValue { get; set; }
        double RegressionRSquaredValue { get; set; }
        double RegressionSlopeValue { get; set; }
        SessionKey SessionKey { get; set; }
        double StandardDeviation { get; set; }
        double StartValue { get; set; }

        /// <summary>
        /// Running sums from which the means and the standard deviation are derived; for example,
        /// samples 2 and 4 give a sum of 6 and a squared sum of 20.
        /// </summary>
        double SumOfAbsoluteSampleValues { get; set; }
        double SumOfSampleValues { get; set; }
        double SumOfSquaredSampleValues { get; set; }
        TimeRange TimeRange { get; set; }

        /// <summary>
        /// Number of sample stats were probably calculated from in weighted cases ..
        /// </summary>
        long? WeightedCount { get; set; }

        /// <summary>
        /// At applications such as the AnalysisWindow, There is a need to concatenate multiple sets of data via statistics
        /// so that the classifier can be recalulated with the new statistics and a new distribution of the statistics
        /// can be calculated. 
        /// </summary>
        void AppendData(IParameterDataStatistics statistics);
    }
}
