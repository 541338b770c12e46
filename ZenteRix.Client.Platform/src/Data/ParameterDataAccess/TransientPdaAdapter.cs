using System;
using System.Collections.Generic;
using System.Linq;
using SELNEVO.Core;
using ZenteRix.Api;
using ZenteRix.Api.Data.ParameterDataAccess;
using ZenteRix.Client.Platform.Data.Parameters;
using ILap = ZenteRix.Api.Data.ILap;

namespace ZenteRix.Client.Platform.Data.ParameterDataAccess
{
    /// <summary>
    /// <see cref="ICompositePdaAdapter"/> over the samples of a parameter held in memory: a cursor moves through them
    /// (<see cref="GoTo"/>, then forwards or backwards as samples are read); with a sample increment, data is read at
    /// each step from the cursor: the last sample at or before it (or the line between its neighbours when
    /// interpolating), or the mean of the step's samples when averaging.
    /// </summary>
    public sealed class TransientPdaAdapter : ICompositePdaAdapter
    {
        private readonly TransientParameter parameter;
        private readonly SessionKey sessionKey;
        private readonly IEnumerable<ILap> laps;
        private long cursor;
        private long sampleIncrement;

        /// <param name="sessionKey">The leading session of the composite session, under which sample counts are given.</param>
        public TransientPdaAdapter(TransientParameter parameter, SessionKey sessionKey, IEnumerable<ILap> laps)
        {
            this.parameter = parameter;
            this.sessionKey = sessionKey;
            this.laps = laps;
        }

        public void GetNextData(int numberOfSamples, SampleMode sampleMode, bool interpolate, out double[] data, out DataStatusType[] status)
        {
            if (sampleIncrement <= 0)
            {
                var samples = GetNextSamples(numberOfSamples);
                data = samples.Data;
                status = samples.DataStatus;
                return;
            }

            var (times, values) = parameter.GetSamples();
            data = new double[numberOfSamples];
            status = new DataStatusType[numberOfSamples];
            for (var i = 0; i < numberOfSamples; i++, cursor += sampleIncrement)
            {
                var first = LowerBound(times, cursor);
                var end = LowerBound(times, cursor + sampleIncrement);
                if ((sampleMode == SampleMode.Average || sampleMode == SampleMode.Mean) && end > first)
                {
                    data[i] = values.Skip(first).Take(end - first).Average();
                    status[i] = DataStatusType.Sample;
                }
                else
                {
                    (data[i], status[i]) = ValueAt(times, values, first, cursor, interpolate);
                }
            }
        }

        public ParameterValues GetNextData(long[] timestamps, SampleMode sampleMode, bool interpolate)
        {
            // At each time: the sample there, or the held (or interpolated) value between samples; the first value and the
            // maximum of the samples within the time's interval (up to the next time).
            var (times, values) = parameter.GetSamples();
            var count = timestamps.Length;
            var data = new double[count];
            var status = new DataStatusType[count];
            var dataFirst = new double[count];
            var dataMax = new double[count];
            interpolate = interpolate || sampleMode == SampleMode.ActualOrInterpolate;
            for (var i = 0; i < count; i++)
            {
                var time = timestamps[i];
                var first = LowerBound(times, time);
                (data[i], status[i]) = ValueAt(times, values, first, time, interpolate);

                var end = i + 1 < count ? LowerBound(times, timestamps[i + 1]) : first + 1;
                end = Math.Min(end, times.Length);
                dataFirst[i] = end > first ? values[first] : data[i];
                dataMax[i] = end > first ? values.Skip(first).Take(end - first).Max() : data[i];
            }

            var result = new ParameterValues();
            result.AssignData(count, data, timestamps.ToArray(), status);
            result.DataFirst = dataFirst;
            result.DataMax = dataMax;
            result.SampleCount = count;
            return result;
        }

        /// <summary>
        /// The value at the time, whose first sample at or after it is <paramref name="first"/>: that sample when it is at the
        /// time, the first or last value outside the samples, else the held (or interpolated) value between its neighbours.
        /// </summary>
        private static (double Value, DataStatusType Status) ValueAt(long[] times, double[] values, int first, long time, bool interpolate)
        {
            if (first < times.Length && times[first] == time)
            {
                return (values[first], DataStatusType.Sample);
            }

            if (first == 0)
            {
                return (times.Length > 0 ? values[0] : double.NaN, DataStatusType.BeforeStart);
            }

            if (first == times.Length)
            {
                return (values[first - 1], DataStatusType.AfterEnd);
            }

            if (interpolate)
            {
                var fraction = (double)(time - times[first - 1]) / (times[first] - times[first - 1]);
                return (values[first - 1] + fraction * (values[first] - values[first - 1]), DataStatusType.Interpolated);
            }

            return (values[first - 1], DataStatusType.Default);
        }

        public ParameterValues GetNextSamples(int numberOfSamples)
        {
            var (times, values) = parameter.GetSamples();
            var first = LowerBound(times, cursor);
            var count = Math.Min(numberOfSamples, times.Length - first);
            if (count > 0)
            {
                cursor = times[first + count - 1] + 1;
            }

            return Values(times, values, first, count);
        }

        public ParameterValues GetNextSamples(long endTime)
        {
            var (times, values) = parameter.GetSamples();
            var first = LowerBound(times, cursor);
            var count = Math.Max(0, UpperBound(times, endTime) - first);
            if (count > 0)
            {
                cursor = times[first + count - 1] + 1;
            }

            return Values(times, values, first, count);
        }

        /// <summary>
        /// The samples before the cursor, in time order; the cursor moves to the first of them.
        /// </summary>
        public ParameterValues GetPreviousSamples(int numberOfSamples)
        {
            var (times, values) = parameter.GetSamples();
            var end = LowerBound(times, cursor);
            var first = Math.Max(0, end - numberOfSamples);
            if (end > first)
            {
                cursor = times[first];
            }

            return Values(times, values, first, end - first);
        }

        public ParameterValues GetSamples(DerivedValueNotation notation, long startTime, long endTime)
        {
            var (times, values) = parameter.GetSamples();
            var first = LowerBound(times, startTime);
            return Values(times, values, first, Math.Max(0, UpperBound(times, endTime) - first));
        }

        public IReadOnlyDictionary<SessionKey, long?> GetSamplesCountEstimate(long startTime, long endTime)
        {
            var (times, _) = parameter.GetSamples();
            return new Dictionary<SessionKey, long?> { [sessionKey] = Math.Max(0, UpperBound(times, endTime) - LowerBound(times, startTime)) };
        }

        public void GoTo(long time)
        {
            cursor = time;
        }

        public void SetSampleIncrement(long sampleIncrement)
        {
            this.sampleIncrement = sampleIncrement;
        }

        public void GetDataStatistics(long startTime, long duration, StatisticOption statisticOptions, bool weightedStatistics,
            out double min, out double max, out double mean, out double rms, out double stdDev, out long minTime, out long maxTime,
            out DataStatusType minStatus, out DataStatusType maxStatus, out double numerator, out double denominator,
            out int validDataCount, out ILap lap, out double singleMean, out double singleStdDev, out double positiveMean,
            out double positiveStdDev, out double negativeMean, out double negativeStdDev, out double lowMean, out double lowStdDev)
        {
            CompositePdaAdapter.Statistics(GetSamples(DerivedValueNotation.ValueNotation, startTime, startTime + duration), startTime, duration, weightedStatistics, laps,
                out min, out max, out mean, out rms, out stdDev, out minTime, out maxTime, out minStatus, out maxStatus, out numerator, out denominator,
                out validDataCount, out lap, out singleMean, out singleStdDev, out positiveMean, out positiveStdDev, out negativeMean, out negativeStdDev,
                out lowMean, out lowStdDev);
        }

        private static ParameterValues Values(long[] times, double[] values, int first, int count)
        {
            var result = new ParameterValues();
            result.AssignData(count, values.Skip(first).Take(count).ToArray(), times.Skip(first).Take(count).ToArray(),
                Enumerable.Repeat(DataStatusType.Sample, count).ToArray());
            result.SampleCount = count;
            return result;
        }

        /// <summary>
        /// The index of the first sample at or after the time.
        /// </summary>
        private static int LowerBound(long[] times, long time)
        {
            var index = Array.BinarySearch(times, time);
            return index >= 0 ? index : ~index;
        }

        /// <summary>
        /// The index after the last sample at or before the time.
        /// </summary>
        private static int UpperBound(long[] times, long time)
        {
            var index = Array.BinarySearch(times, time);
            return index >= 0 ? index + 1 : ~index;
        }
    }
}
