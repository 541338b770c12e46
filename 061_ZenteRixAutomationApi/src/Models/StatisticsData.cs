using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Enums;
using ZenteRix.Automation.Api.Models.Interfaces;

namespace ZenteRix.Automation.Api.Models
{
    /// <summary>
    /// Statistics over analysed samples, with VBA views of the long times, the statuses and the
    /// sample count.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IStatisticsData))]
    [DataContract]
    [Guid("1162930C-85C1-4079-A64D-210907AE2916")]
    [ProgId("ATLAS10.Models.StatisticsData")]
    public sealed class StatisticsData : ModelBase, IStatisticsData
    {
        /// <summary>
        ///     Creates a new instance of the <see cref="StatisticsData" /> class.
        /// </summary>
        public StatisticsData()
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="StatisticsData" /> class.
        /// </summary>
        /// <param name="delta">The delta of the analyzed data.</param>
        /// <param name="maximum">The maximum value of the analyzed data.</param>
        /// <param name="minimum">The minimum value of the analyzed data.</param>
        /// <param name="mean">The mean value of the analyzed data.</param>
        /// <param name="standardDeviation">The standard deviation value of the analyzed data.</param>
        /// <param name="maximumTime">The maximum timestamp of the analyzed data.</param>
        /// <param name="minimumTime">The minimum timestamp of the analyzed data.</param>
        /// <param name="maximumStatus">The maximum status of the analyzed data.</param>
        /// <param name="minimumStatus">The minimum status of the analyzed data.</param>
        /// <param name="sumOfSampleValues">The sum of the sample values of the analyzed data.</param>
        /// <param name="sumOfSquaredSampleValues">The sum of the squared sample values of the analyzed data.</param>
        /// <param name="numberOfSamples">The number of samples of the analyzed data.</param>
        /// <param name="absoluteMean">The absolute mean value of the analyzed data.</param>
        /// <param name="sumOfAbsoluteSampleValues">The sum of the absolute sample values of the analyzed data.</param>
        /// <param name="startValue">The start value of the analyzed data.</param>
        /// <param name="endValue">The end value of the analyzed data.</param>
        /// <param name="geometricMeanValue">The geometric mean value of the analyzed data.</param>
        /// <param name="regressionInterceptValue">The intercept value of the regression analysis.</param>
        /// <param name="regressionSlopeValue">The slope value of the regression analysis.</param>
        /// <param name="regressionRSquaredValue">The R-Squared value of the regression analysis.</param>
        public StatisticsData(
            double delta,
            double maximum,
            double minimum,
            double mean,
            double standardDeviation,
            long maximumTime,
            long minimumTime,
            DataStatusType maximumStatus,
            DataStatusType minimumStatus,
            double sumOfSampleValues,
            double sumOfSquaredSampleValues,
            long numberOfSamples,
            double absoluteMean,
            double sumOfAbsoluteSampleValues,
            double startValue,
            double endValue,
            double geometricMeanValue,
            double regressionInterceptValue,
            double regressionSlopeValue,
            double regressionRSquaredValue)
        {
            // Assignment order differs from parameter order; match arguments by name, since many
            // adjacent parameters are doubles and a swap compiles silently.
            AbsoluteMean = absoluteMean;
            Delta = delta;
            EndValue = endValue;
            GeometricMeanValue = geometricMeanValue;
            Maximum = maximum;
            MaximumStatus = maximumStatus;
            MaximumTime = maximumTime;
            Mean = mean;
            Minimum = minimum;
            MinimumStatus = minimumStatus;
            MinimumTime = minimumTime;
            NumberOfSamples = numberOfSamples;
            RegressionInterceptValue = regressionInterceptValue;
            RegressionRSquaredValue = regressionRSquaredValue;
            RegressionSlopeValue = regressionSlopeValue;
            StandardDeviation = standardDeviation;
            StartValue = startValue;
            SumOfAbsoluteSampleValues = sumOfAbsoluteSampleValues;
            SumOfSampleValues = sumOfSampleValues;
            SumOfSquaredSampleValues = sumOfSquaredSampleValues;
        }

        [DataMember]
        public double AbsoluteMean { get; set; }

        [DataMember]
        public double Delta { get; set; }

        [DataMember]
        public double EndValue { get; set; }

        [DataMember]
        public double GeometricMeanValue { get; set; }

        [DataMember]
        public double Maximum { get; set; }

        [DataMember]
        public DataStatusType MaximumStatus { get; set; }

        /// <summary>
        /// Returns the status widened through ushort, so it always falls in 0..65535.
        /// </summary>
        public int MaximumStatusVba
        {
            get => (ushort)MaximumStatus;
            // Out-of-range values wrap on the ushort cast, e.g. -1 becomes 65535.
            set => MaximumStatus = (DataStatusType)(ushort)value;
        }

        [DataMember]
        public long MaximumTime { get; set; }

        /// <summary>
        /// Exact only up to 2^53; the setter truncates fractions toward zero.
        /// </summary>
        public double MaximumTimeVba
        {
            get => MaximumTime;
            set => MaximumTime = (long)value;
        }

        [DataMember]
        public double Mean { get; set; }

        [DataMember]
        public double Minimum { get; set; }

        [DataMember]
        public DataStatusType MinimumStatus { get; set; }

        /// <summary>
        /// Same wrap rule as MaximumStatusVba.
        /// </summary>
        public int MinimumStatusVba
        {
            get => (ushort)MinimumStatus;
            set => MinimumStatus = (DataStatusType)(ushort)value;
        }

        [DataMember]
        public long MinimumTime { get; set; }

        /// <summary>
        /// Same precision and truncation rules as MaximumTimeVba.
        /// </summary>
        public double MinimumTimeVba
        {
            get => MinimumTime;
            set => MinimumTime = (long)value;
        }

        [DataMember]
        public long NumberOfSamples { get; set; }

        public int NumberOfSamplesVba
        {
            // Narrowing cast; more than int.MaxValue samples wraps to a negative count.
            get => (int)NumberOfSamples;
            // Implicit widening, so every int is kept exactly.
            set => NumberOfSamples = value;
        }

        [DataMember]
        public double RegressionInterceptValue { get; set; }

        [DataMember]
        public double RegressionRSquaredValue { get; set; }

        [DataMember]
        public double RegressionSlopeValue { get; set; }

        [DataMember]
        public double StandardDeviation { get; set; }

        [DataMember]
        public double StartValue { get; set; }

        [DataMember]
        public double SumOfAbsoluteSampleValues { get; set; }

        [DataMember]
        public double SumOfSampleValues { get; set; }

        [DataMember]
        public double SumOfSquaredSampleValues { get; set; }

        /// <summary>
        /// Built with the parameterless constructor, so every statistic is 0 and both statuses are
        /// the enum's zero value.
        /// </summary>
        public static readonly StatisticsData Empty = new();
    }
}
