using System;
using System.Linq;
using SELNEVO.Core;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.ParameterDataAccess;
using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Client.Presentation.Data.Parameters
{
    /// <summary>
    /// <see cref="IParameterStatistics"/> of a parameter over a range: minimum, maximum (and their times), mean, standard
    /// deviation and lap from the data access's statistics; the first and last values, absolute and geometric means and
    /// the least-squares line (value against seconds from the range's start) from the range's valid samples; the delta
    /// (last less first value), and the minimum and maximum Valid when the range had samples.
    /// </summary>
    public sealed class ParameterStatistics : IStatistics
    {
        public double Minimum { get; private set; }

        public double Maximum { get; private set; }

        public ILap Lap { get; private set; }

        public long MinimumTime { get; private set; }

        public long MaximumTime { get; private set; }

        public double Mean { get; private set; }

        public double Start { get; private set; }

        public double End { get; private set; }

        public double AbsoluteMean { get; private set; }

        public double GeometricMean { get; private set; }

        public double StandardDeviation { get; private set; }

        public double Slope { get; private set; }

        public double SlopeIntercept { get; private set; }

        public double SlopeRSquared { get; private set; }

        public double Delta => End - Start;

        public DataStatusType MinimumStatus { get; private set; }

        public DataStatusType MaximumStatus => MinimumStatus;

        /// <summary>
        /// The statistics of the parameter of the data access over the range.
        /// </summary>
        public static ParameterStatistics Read(ICompositePdaAdapter pda, IDataRange range, bool weightedStatistics)
        {
            var statistics = new ParameterStatistics();
            pda.GetDataStatistics(range.Start, range.Length, ZenteRix.Api.Data.ParameterDataAccess.StatisticOption.All, weightedStatistics, out var min, out var max, out var mean,
                out _, out var stdDev, out var minTime, out var maxTime, out _, out _, out _, out _, out _, out var lap, out _, out _, out _,
                out _, out _, out _, out _, out _);
            statistics.Minimum = min;
            statistics.Maximum = max;
            statistics.Mean = mean;
            statistics.StandardDeviation = stdDev;
            statistics.MinimumTime = minTime;
            statistics.MaximumTime = maxTime;
            statistics.Lap = lap;

            var values = pda.GetSamples(DerivedValueNotation.ValueNotation, range.Start, range.End);
            var samples = Enumerable.Range(0, values.SampleCount)
                .Where(i => (values.DataStatus[i] & DataStatusType.Sample) != 0 && !double.IsNaN(values.Data[i]))
                .Select(i => (x: (values.Timestamp[i] - range.Start) / 1e9, y: values.Data[i])).ToList();
            if (samples.Count == 0)
            {
                statistics.Start = statistics.End = statistics.AbsoluteMean = statistics.GeometricMean = double.NaN;
                statistics.Slope = statistics.SlopeIntercept = statistics.SlopeRSquared = double.NaN;
                return statistics;
            }

            statistics.MinimumStatus = DataStatusType.Valid;
            statistics.Start = samples[0].y;
            statistics.End = samples[samples.Count - 1].y;
            statistics.AbsoluteMean = samples.Average(s => Math.Abs(s.y));
            statistics.GeometricMean = samples.All(s => s.y > 0) ? Math.Exp(samples.Average(s => Math.Log(s.y))) : double.NaN;

            var meanX = samples.Average(s => s.x);
            var meanY = samples.Average(s => s.y);
            var sxx = samples.Sum(s => (s.x - meanX) * (s.x - meanX));
            var sxy = samples.Sum(s => (s.x - meanX) * (s.y - meanY));
            var syy = samples.Sum(s => (s.y - meanY) * (s.y - meanY));
            statistics.Slope = sxx > 0 ? sxy / sxx : double.NaN;
            statistics.SlopeIntercept = sxx > 0 ? meanY - statistics.Slope * meanX : double.NaN;
            statistics.SlopeRSquared = sxx > 0 && syy > 0 ? sxy * sxy / (sxx * syy) : double.NaN;
            return statistics;
        }
    }
}
