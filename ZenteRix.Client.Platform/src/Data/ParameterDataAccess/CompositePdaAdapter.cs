using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Enumerators;
using SELNEVO.Core;
using ZenteRix.Api;
using ZenteRix.Api.Data.ParameterDataAccess;
using ZenteRix.Client.Platform.Sessions;
using ILap = ZenteRix.Api.Data.ILap;

namespace ZenteRix.Client.Platform.Data.ParameterDataAccess
{
    /// <summary>
    /// <see cref="ICompositePdaAdapter"/>: reads a parameter of a composite session through SQL Race's parameter data
    /// access of the leading session that holds it; sample counts are given for each of its sessions.
    /// Statistics are worked out over the valid samples of the range, each weighted by the time to the next
    /// sample when asked for weighted statistics.
    /// </summary>
    public sealed class CompositePdaAdapter : ICompositePdaAdapter
    {
        private readonly IReadOnlyList<SessionController> sessions;
        private readonly string parameterIdentifier;
        private readonly ParameterDataAccessBase pda;

        public CompositePdaAdapter(IReadOnlyList<SessionController> sessions, string parameterIdentifier)
        {
            this.sessions = sessions;
            this.parameterIdentifier = parameterIdentifier;
            // Reads, moves and statistics all go through this one access on the first session, so
            // sessions must not be empty; only the sample counts visit every session.
            pda = sessions[0].Session.CreateParameterDataAccess(parameterIdentifier);
        }

        public void GetNextData(int numberOfSamples, SampleMode sampleMode, bool interpolate, out double[] data, out DataStatusType[] status)
        {
            // Average and Mean both read SQL Race means; every other sample mode reads raw data.
            var values = pda.GetNextData(numberOfSamples, sampleMode == SampleMode.Average || sampleMode == SampleMode.Mean ? SampleModeType.Mean : SampleModeType.RawData, interpolate);
            // Only the first SampleCount entries of the returned arrays are handed out; anything
            // past them is dropped.
            data = values.Data.Take(values.SampleCount).ToArray();
            status = values.DataStatus.Take(values.SampleCount).ToArray();
        }

        public ParameterValues GetNextData(long[] timestamps, SampleMode sampleMode, bool interpolate)
        {
            // Every kind of value is read at the times (held or interpolated value, first value and maximum within each
            // time's interval); the caller takes the one its sample mode names.
            return pda.GetData(timestamps, SampleModeType.All, interpolate || sampleMode == SampleMode.ActualOrInterpolate);
        }

        public ParameterValues GetNextSamples(int numberOfSamples)
        {
            return pda.GetNextSamples(numberOfSamples);
        }

        public ParameterValues GetNextSamples(long endTime)
        {
            return pda.GetSamplesUntil(endTime);
        }

        public ParameterValues GetPreviousSamples(int numberOfSamples)
        {
            // Previous samples are next samples read in reverse, so the shared position moves
            // backwards.
            return pda.GetNextSamples(numberOfSamples, StepDirection.Reverse);
        }

        public ParameterValues GetSamples(DerivedValueNotation notation, long startTime, long endTime)
        {
            return pda.GetSamplesBetween(startTime, endTime);
        }

        public IReadOnlyDictionary<SessionKey, long?> GetSamplesCountEstimate(long startTime, long endTime)
        {
            var counts = new Dictionary<SessionKey, long?>();
            foreach (var session in sessions)
            {
                // A separate access per session, disposed after counting, so the shared access
                // keeps its position.
                using (var sessionPda = session.Session.CreateParameterDataAccess(parameterIdentifier))
                {
                    counts[session.Key] = sessionPda.GetSamplesCount(startTime, endTime);
                }
            }

            return counts;
        }

        public void GoTo(long time)
        {
            pda.GoTo(time);
        }

        public void SetSampleIncrement(long sampleIncrement)
        {
            pda.SampleTime = sampleIncrement;
        }

        public void GetDataStatistics(long startTime, long duration, StatisticOption statisticOptions, bool weightedStatistics,
            out double min, out double max, out double mean, out double rms, out double stdDev, out long minTime, out long maxTime,
            out DataStatusType minStatus, out DataStatusType maxStatus, out double numerator, out double denominator,
            out int validDataCount, out ILap lap, out double singleMean, out double singleStdDev, out double positiveMean,
            out double positiveStdDev, out double negativeMean, out double negativeStdDev, out double lowMean, out double lowStdDev)
        {
            // Laps of all sessions in session order; the first lap that contains the start time is
            // reported.
            Statistics(pda.GetSamplesBetween(startTime, startTime + duration), startTime, duration, weightedStatistics, sessions.SelectMany(s => s.Laps),
                out min, out max, out mean, out rms, out stdDev, out minTime, out maxTime, out minStatus, out maxStatus, out numerator, out denominator,
                out validDataCount, out lap, out singleMean, out singleStdDev, out positiveMean, out positiveStdDev, out negativeMean, out negativeStdDev,
                out lowMean, out lowStdDev);
        }

        /// <summary>
        /// The statistics of the valid samples of the values read for the range, and the lap the range starts in.
        /// </summary>
        internal static void Statistics(ParameterValues values, long startTime, long duration, bool weightedStatistics, IEnumerable<ILap> laps,
            out double min, out double max, out double mean, out double rms, out double stdDev, out long minTime, out long maxTime,
            out DataStatusType minStatus, out DataStatusType maxStatus, out double numerator, out double denominator,
            out int validDataCount, out ILap lap, out double singleMean, out double singleStdDev, out double positiveMean,
            out double positiveStdDev, out double negativeMean, out double negativeStdDev, out double lowMean, out double lowStdDev)
        {
            // A sample counts only when its status has the Sample flag and its value is not NaN.
            var samples = Enumerable.Range(0, values.SampleCount)
                .Where(i => (values.DataStatus[i] & DataStatusType.Sample) != 0 && !double.IsNaN(values.Data[i]))
                .Select(i => (time: values.Timestamp[i], value: values.Data[i], status: values.DataStatus[i])).ToList();
            var endTime = startTime + duration;
            // Weighted, each sample counts for the time until the next one and the last until the
            // end of the range. For example, samples at 0, 10 and 25 with the range ending at 40
            // give weights 10, 15 and 15. Unweighted, every sample weighs 1.
            var weights = samples.Select((s, i) => weightedStatistics ? (i + 1 < samples.Count ? samples[i + 1].time : endTime) - s.time : 1.0).ToList();

            validDataCount = samples.Count;
            numerator = samples.Select((s, i) => s.value * weights[i]).Sum();
            denominator = weights.Sum();
            // With no valid samples the denominator is 0, so mean, rms and stdDev are NaN rather
            // than a division by zero.
            mean = denominator > 0 ? numerator / denominator : double.NaN;
            // Out parameters cannot be used inside lambdas, so the mean is copied to a local
            // first.
            var weightedMean = mean;
            rms = denominator > 0 ? Math.Sqrt(samples.Select((s, i) => s.value * s.value * weights[i]).Sum() / denominator) : double.NaN;
            stdDev = denominator > 0 ? Math.Sqrt(samples.Select((s, i) => Math.Pow(s.value - weightedMean, 2) * weights[i]).Sum() / denominator) : double.NaN;
            // OrderBy is stable, so among equal values the earliest in read order is taken as min
            // or max.
            var lowest = samples.OrderBy(s => s.value).FirstOrDefault();
            var highest = samples.OrderByDescending(s => s.value).FirstOrDefault();
            min = samples.Count > 0 ? lowest.value : double.NaN;
            max = samples.Count > 0 ? highest.value : double.NaN;
            // With no samples these come from a default tuple: times 0 and default statuses, while
            // min and max are NaN.
            minTime = lowest.time;
            maxTime = highest.time;
            minStatus = lowest.status;
            maxStatus = highest.status;
            (singleMean, singleStdDev) = MeanAndDeviation(samples.Select(s => s.value));
            (positiveMean, positiveStdDev) = MeanAndDeviation(samples.Where(s => s.value > 0).Select(s => s.value));
            (negativeMean, negativeStdDev) = MeanAndDeviation(samples.Where(s => s.value < 0).Select(s => s.value));
            // Copied for the same reason as the weighted mean, since out parameters cannot be
            // captured.
            var overallMean = singleMean;
            (lowMean, lowStdDev) = MeanAndDeviation(samples.Where(s => s.value < overallMean).Select(s => s.value));
            // A lap holds its start time but not its end time; a lap with no end time holds every
            // later time.
            lap = laps.FirstOrDefault(l => l.StartTime <= startTime && (!l.EndTime.HasValue || startTime < l.EndTime.Value));
        }

        /// <summary>
        /// Unweighted population statistics, dividing by the count. For example, 1 and 3 give mean
        /// 2 and deviation 1. An empty input gives NaN for both.
        /// </summary>
        private static (double mean, double deviation) MeanAndDeviation(IEnumerable<double> values)
        {
            var list = values.ToList();
            if (list.Count == 0)
            {
                return (double.NaN, double.NaN);
            }

            var mean = list.Average();
            return (mean, Math.Sqrt(list.Sum(v => (v - mean) * (v - mean)) / list.Count));
        }
    }
}
