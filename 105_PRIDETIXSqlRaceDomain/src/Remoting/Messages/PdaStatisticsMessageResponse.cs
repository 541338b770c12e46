using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// The statistics answering a PdaStatisticsRequestMessage. Older layouts carry fewer values:
    /// without a delta the delta is NaN, without a skipped-NaN count it is zero, and without a
    /// weighted count it is null.
    /// </summary>
    internal class PdaStatisticsMessageResponse : MessageBase
    {
        /// <summary>
        /// Delta becomes NaN rather than zero, so a real zero delta stays distinguishable. Test it
        /// with double.IsNaN, because NaN compares unequal to everything, including itself.
        /// </summary>
        public PdaStatisticsMessageResponse(SessionKey sessionKey, double maximumValue, long maximumTime, DataStatusType maximumStatus,
            double minimumValue, long minimumTime, DataStatusType minimumStatus, double meanValue, double standardDeviation,
            double sumOfSampleValues, double sumOfSquaredSampleValues, int numberOfSamples, double absoluteMeanValue,
            double sumOfAbsoluteSampleValues, double startValue, double endValue, double geometricMeanValue,
            double regressionInterceptValue, double regressionSlopeValue, double regressionRSquaredValue)
            : this(sessionKey, double.NaN, maximumValue, maximumTime, maximumStatus, minimumValue, minimumTime, minimumStatus, meanValue,
                standardDeviation, sumOfSampleValues, sumOfSquaredSampleValues, numberOfSamples, absoluteMeanValue, sumOfAbsoluteSampleValues,
                startValue, endValue, geometricMeanValue, regressionInterceptValue, regressionSlopeValue, regressionRSquaredValue, 0, null)
        {
        }

        /// <summary>
        /// Same argument order as the full constructor with the last two values dropped, so a
        /// caller moves to a richer overload by appending arguments.
        /// </summary>
        public PdaStatisticsMessageResponse(SessionKey sessionKey, double deltaValue, double maximumValue, long maximumTime, DataStatusType maximumStatus,
            double minimumValue, long minimumTime, DataStatusType minimumStatus, double meanValue, double standardDeviation,
            double sumOfSampleValues, double sumOfSquaredSampleValues, int numberOfSamples, double absoluteMeanValue,
            double sumOfAbsoluteSampleValues, double startValue, double endValue, double geometricMeanValue,
            double regressionInterceptValue, double regressionSlopeValue, double regressionRSquaredValue)
            : this(sessionKey, deltaValue, maximumValue, maximumTime, maximumStatus, minimumValue, minimumTime, minimumStatus, meanValue,
                standardDeviation, sumOfSampleValues, sumOfSquaredSampleValues, numberOfSamples, absoluteMeanValue, sumOfAbsoluteSampleValues,
                startValue, endValue, geometricMeanValue, regressionInterceptValue, regressionSlopeValue, regressionRSquaredValue, 0, null)
        {
        }

        public PdaStatisticsMessageResponse(SessionKey sessionKey, double deltaValue, double maximumValue, long maximumTime, DataStatusType maximumStatus,
            double minimumValue, long minimumTime, DataStatusType minimumStatus, double meanValue, double standardDeviation,
            double sumOfSampleValues, double sumOfSquaredSampleValues, int numberOfSamples, double absoluteMeanValue,
            double sumOfAbsoluteSampleValues, double startValue, double endValue, double geometricMeanValue,
            double regressionInterceptValue, double regressionSlopeValue, double regressionRSquaredValue, int numberOfNansSkipped)
            : this(sessionKey, deltaValue, maximumValue, maximumTime, maximumStatus, minimumValue, minimumTime, minimumStatus, meanValue,
                standardDeviation, sumOfSampleValues, sumOfSquaredSampleValues, numberOfSamples, absoluteMeanValue, sumOfAbsoluteSampleValues,
                startValue, endValue, geometricMeanValue, regressionInterceptValue, regressionSlopeValue, regressionRSquaredValue, numberOfNansSkipped, null)
        {
        }

        /// <summary>
        /// Every overload ends here, so this is the only place the fields are set. A new value
        /// needs a parameter here, a default in each shorter overload, and its own line in
        /// RemoteParameterDataAccess.GetDataStatistics, which copies the fields one by one.
        /// </summary>
        public PdaStatisticsMessageResponse(SessionKey sessionKey, double deltaValue, double maximumValue, long maximumTime, DataStatusType maximumStatus,
            double minimumValue, long minimumTime, DataStatusType minimumStatus, double meanValue, double standardDeviation,
            double sumOfSampleValues, double sumOfSquaredSampleValues, int numberOfSamples, double absoluteMeanValue,
            double sumOfAbsoluteSampleValues, double startValue, double endValue, double geometricMeanValue,
            double regressionInterceptValue, double regressionSlopeValue, double regressionRSquaredValue, int numberOfNansSkipped, long? weightedCount)
            : base(MessageEntityType.PdaStatisticsMessageResponse, sessionKey)
        {
            DeltaValue = deltaValue;
            MaximumValue = maximumValue;
            MaximumTime = maximumTime;
            MaximumStatus = maximumStatus;
            MinimumValue = minimumValue;
            MinimumTime = minimumTime;
            MinimumStatus = minimumStatus;
            MeanValue = meanValue;
            StandardDeviation = standardDeviation;
            SumOfSampleValues = sumOfSampleValues;
            SumOfSquaredSampleValues = sumOfSquaredSampleValues;
            NumberOfSamples = numberOfSamples;
            AbsoluteMeanValue = absoluteMeanValue;
            SumOfAbsoluteSampleValues = sumOfAbsoluteSampleValues;
            StartValue = startValue;
            EndValue = endValue;
            GeometricMeanValue = geometricMeanValue;
            RegressionInterceptValue = regressionInterceptValue;
            RegressionSlopeValue = regressionSlopeValue;
            RegressionRSquaredValue = regressionRSquaredValue;
            NumberOfNansSkipped = numberOfNansSkipped;
            // Null rather than zero marks an answer without a weighted count, so zero remains a
            // real count.
            WeightedCount = weightedCount;
        }

        public double DeltaValue { get; }
        public double MaximumValue { get; }
        public long MaximumTime { get; }
        public DataStatusType MaximumStatus { get; }
        public double MinimumValue { get; }
        public long MinimumTime { get; }
        public DataStatusType MinimumStatus { get; }
        public double MeanValue { get; }
        public double StandardDeviation { get; }
        public double SumOfSampleValues { get; }
        public double SumOfSquaredSampleValues { get; }
        /// <summary>
        /// NumberOfSamples and NumberOfNansSkipped are int, while the sample counts read through
        /// PdaSamplesCountResponse are long.
        /// </summary>
        public int NumberOfSamples { get; }
        public double AbsoluteMeanValue { get; }
        public double SumOfAbsoluteSampleValues { get; }
        public double StartValue { get; }
        public double EndValue { get; }
        public double GeometricMeanValue { get; }
        public double RegressionInterceptValue { get; }
        public double RegressionSlopeValue { get; }
        public double RegressionRSquaredValue { get; }
        public int NumberOfNansSkipped { get; }
        public long? WeightedCount { get; }
    }
}
