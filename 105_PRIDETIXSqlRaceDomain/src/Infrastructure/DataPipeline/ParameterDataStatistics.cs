using System;
using System.Collections.Generic;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    /// <summary>
    /// Statistics of the samples of a time range. The sums are kept so that the statistics of two
    /// ranges can be joined (AppendData) without the samples. NaN values are skipped and counted.
    /// With weighting, each sample counts for the time until the next sample.
    /// </summary>
    internal sealed class ParameterDataStatistics : IParameterDataStatistics
    {
        /// <summary>
        /// These sums join only when the other statistics are a ParameterDataStatistics. Other
        /// implementations add just the public sums, leaving the geometric mean, regression and
        /// weighted mean on partial sums.
        /// </summary>
        private double sumOfLogs;
        private int numberOfPositiveSamples;
        private double sumOfTimes;
        private double sumOfSquaredTimes;
        private double sumOfTimesByValues;
        private double weightedSum;

        public double AbsoluteMeanValue { get; set; }

        public double DeltaValue { get; set; }

        public double EndValue { get; set; }

        public double GeometricMeanValue { get; set; }

        public Lap Lap { get; set; }

        public DataStatusType MaximumStatus { get; set; }

        public long MaximumTime { get; set; }

        public double MaximumValue { get; set; }

        public double MeanValue { get; set; }

        public DataStatusType MinimumStatus { get; set; }

        public long MinimumTime { get; set; }

        public double MinimumValue { get; set; }

        public int NumberOfSamples { get; set; }

        public int NumberOfNansSkipped { get; set; }

        public double RegressionInterceptValue { get; set; }

        public double RegressionRSquaredValue { get; set; }

        public double RegressionSlopeValue { get; set; }

        public SessionKey SessionKey { get; set; }

        public double StandardDeviation { get; set; }

        public double StartValue { get; set; }

        public double SumOfAbsoluteSampleValues { get; set; }

        public double SumOfSampleValues { get; set; }

        public double SumOfSquaredSampleValues { get; set; }

        public TimeRange TimeRange { get; set; }

        public long? WeightedCount { get; set; }

        /// <summary>
        /// Statistics of the samples; with weighting, the last sample counts up to nextSample when
        /// one is given.
        /// </summary>
        public static ParameterDataStatistics FromSamples(IReadOnlyList<Sample> samples, TimeRange timeRange, SessionKey sessionKey, bool weightStatistics, Sample? nextSample = null)
        {
            var statistics = new ParameterDataStatistics
            {
                TimeRange = timeRange,
                SessionKey = sessionKey,
                MinimumValue = double.NaN,
                MaximumValue = double.NaN,
                StartValue = double.NaN,
                EndValue = double.NaN
            };

            // This counts total weight in timestamp units, not samples.
            long weightedCount = 0;
            for (var i = 0; i < samples.Count; i++)
            {
                var sample = samples[i];
                if (double.IsNaN(sample.Value))
                {
                    statistics.NumberOfNansSkipped++;
                    continue;
                }

                statistics.Add(sample);
                // A NaN sample that follows still bounds the weight of the sample before it.
                // Without nextSample, the last sample carries no weight.
                var following = i + 1 < samples.Count ? samples[i + 1] : nextSample;
                // Equal or earlier timestamps give no weight. For example, values 1, 2, 3 at 0,
                // 10, 30 give (1*10 + 2*20) / 30 = 1.67.
                if (weightStatistics && following.HasValue && following.Value.Timestamp > sample.Timestamp)
                {
                    var weight = following.Value.Timestamp - sample.Timestamp;
                    statistics.weightedSum += sample.Value * weight;
                    weightedCount += weight;
                }
            }

            // WeightedCount stays null when unweighted, so Calculate uses the plain mean.
            if (weightStatistics)
            {
                statistics.WeightedCount = weightedCount;
            }

            statistics.Calculate();
            return statistics;
        }

        /// <summary>
        /// Joins the statistics of another time range to these.
        /// </summary>
        public void AppendData(IParameterDataStatistics statistics)
        {
            // Null or empty statistics add only their skipped NaN count; the time range is not
            // widened.
            if (statistics == null || statistics.NumberOfSamples == 0)
            {
                NumberOfNansSkipped += statistics?.NumberOfNansSkipped ?? 0;
                return;
            }

            // An empty instance takes the other extremes outright, as its own may be NaN.
            if (NumberOfSamples == 0 || statistics.MinimumValue < MinimumValue)
            {
                MinimumValue = statistics.MinimumValue;
                MinimumTime = statistics.MinimumTime;
                MinimumStatus = statistics.MinimumStatus;
            }

            if (NumberOfSamples == 0 || statistics.MaximumValue > MaximumValue)
            {
                MaximumValue = statistics.MaximumValue;
                MaximumTime = statistics.MaximumTime;
                MaximumStatus = statistics.MaximumStatus;
            }

            // The start value comes from the range that starts earlier and the end value from the
            // later one; ties go to the appended range. For example, appending 0–10 to 10–20 takes
            // the appended start and keeps this end.
            var appendedIsLater = NumberOfSamples == 0 || statistics.TimeRange.StartTime >= TimeRange.StartTime;
            StartValue = NumberOfSamples == 0 || !appendedIsLater ? statistics.StartValue : StartValue;
            EndValue = appendedIsLater ? statistics.EndValue : EndValue;
            TimeRange = NumberOfSamples == 0
                ? statistics.TimeRange
                : new TimeRange(Math.Min(TimeRange.StartTime, statistics.TimeRange.StartTime), Math.Max(TimeRange.EndTime, statistics.TimeRange.EndTime));

            NumberOfSamples += statistics.NumberOfSamples;
            NumberOfNansSkipped += statistics.NumberOfNansSkipped;
            SumOfSampleValues += statistics.SumOfSampleValues;
            SumOfAbsoluteSampleValues += statistics.SumOfAbsoluteSampleValues;
            SumOfSquaredSampleValues += statistics.SumOfSquaredSampleValues;

            if (statistics is ParameterDataStatistics other)
            {
                sumOfLogs += other.sumOfLogs;
                numberOfPositiveSamples += other.numberOfPositiveSamples;
                sumOfTimes += other.sumOfTimes;
                sumOfSquaredTimes += other.sumOfSquaredTimes;
                sumOfTimesByValues += other.sumOfTimesByValues;
                weightedSum += other.weightedSum;
            }

            // This stays null unless either side was weighted.
            if (WeightedCount.HasValue || statistics.WeightedCount.HasValue)
            {
                WeightedCount = (WeightedCount ?? 0) + (statistics.WeightedCount ?? 0);
            }

            // This has to run after every sum is joined, since all derived values come from them.
            Calculate();
        }

        public bool Equals(IParameterDataStatistics other)
        {
            if (other == null)
            {
                return false;
            }

            return NumberOfSamples == other.NumberOfSamples && NumberOfNansSkipped == other.NumberOfNansSkipped && TimeRange.Equals(other.TimeRange) &&
                   SameValue(MinimumValue, other.MinimumValue) && SameValue(MaximumValue, other.MaximumValue) && SameValue(MeanValue, other.MeanValue) &&
                   SameValue(StandardDeviation, other.StandardDeviation) && SameValue(StartValue, other.StartValue) && SameValue(EndValue, other.EndValue) &&
                   MinimumTime == other.MinimumTime && MaximumTime == other.MaximumTime;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as IParameterDataStatistics);
        }

        public override int GetHashCode()
        {
            // Only fields that Equals also compares are hashed, so equal instances hash alike.
            return HashCode.Combine(NumberOfSamples, TimeRange, MinimumValue, MaximumValue, MeanValue);
        }

        private static bool SameValue(double a, double b)
        {
            // double.Equals treats NaN as equal to NaN, so two empty statistics compare equal.
            return a.Equals(b);
        }

        private void Add(Sample sample)
        {
            var value = sample.Value;
            // The first sample seeds the extremes, because comparisons against the initial NaN are
            // always false.
            if (NumberOfSamples == 0)
            {
                StartValue = value;
                MinimumValue = value;
                MinimumTime = sample.Timestamp;
                MinimumStatus = sample.Status;
                MaximumValue = value;
                MaximumTime = sample.Timestamp;
                MaximumStatus = sample.Status;
            }

            if (value < MinimumValue)
            {
                MinimumValue = value;
                MinimumTime = sample.Timestamp;
                MinimumStatus = sample.Status;
            }

            if (value > MaximumValue)
            {
                MaximumValue = value;
                MaximumTime = sample.Timestamp;
                MaximumStatus = sample.Status;
            }

            // EndValue is the last non-NaN sample in the order given.
            EndValue = value;
            NumberOfSamples++;
            SumOfSampleValues += value;
            SumOfAbsoluteSampleValues += Math.Abs(value);
            SumOfSquaredSampleValues += value * value;
            // Zero or negative samples leave this count below n, which makes the geometric mean
            // NaN.
            if (value > 0)
            {
                sumOfLogs += Math.Log(value);
                numberOfPositiveSamples++;
            }

            // Times are taken relative to the range start, in seconds, to keep the sums small.
            var time = (sample.Timestamp - TimeRange.StartTime) / 1e9;
            sumOfTimes += time;
            sumOfSquaredTimes += time * time;
            sumOfTimesByValues += time * value;
        }

        private void Calculate()
        {
            var n = NumberOfSamples;
            if (n == 0)
            {
                MeanValue = double.NaN;
                AbsoluteMeanValue = double.NaN;
                StandardDeviation = double.NaN;
                GeometricMeanValue = double.NaN;
                DeltaValue = double.NaN;
                return;
            }

            // Only the mean is weighted. A weighted count of 0 falls back to the plain mean, and
            // the deviation and absolute mean stay unweighted.
            MeanValue = WeightedCount.HasValue && WeightedCount.Value > 0 ? weightedSum / WeightedCount.Value : SumOfSampleValues / n;
            AbsoluteMeanValue = SumOfAbsoluteSampleValues / n;
            // This is the population variance, E[x²] - E[x]². For example, 1, 2, 3 gives 14/3 - 4
            // = 0.667 and a deviation of 0.816. Rounding can make it slightly negative, hence the
            // clamp.
            var variance = SumOfSquaredSampleValues / n - (SumOfSampleValues / n) * (SumOfSampleValues / n);
            StandardDeviation = Math.Sqrt(Math.Max(0, variance));
            GeometricMeanValue = numberOfPositiveSamples == n ? Math.Exp(sumOfLogs / n) : double.NaN;
            DeltaValue = EndValue - StartValue;

            // This is a least-squares line over time in seconds. The denominator is 0 when every
            // sample has the same time.
            var timeDenominator = n * sumOfSquaredTimes - sumOfTimes * sumOfTimes;
            if (n > 1 && timeDenominator != 0)
            {
                RegressionSlopeValue = (n * sumOfTimesByValues - sumOfTimes * SumOfSampleValues) / timeDenominator;
                RegressionInterceptValue = (SumOfSampleValues - RegressionSlopeValue * sumOfTimes) / n;
                var valueDenominator = n * SumOfSquaredSampleValues - SumOfSampleValues * SumOfSampleValues;
                // Constant values give a correlation of 0, so R squared is 0 rather than NaN.
                var correlation = valueDenominator <= 0 ? 0 : (n * sumOfTimesByValues - sumOfTimes * SumOfSampleValues) / Math.Sqrt(timeDenominator * valueDenominator);
                RegressionRSquaredValue = correlation * correlation;
            }
            else
            {
                // With fewer than two samples, or a single distinct time, there is no line.
                RegressionSlopeValue = double.NaN;
                RegressionInterceptValue = double.NaN;
                RegressionRSquaredValue = double.NaN;
            }
        }
    }
}
