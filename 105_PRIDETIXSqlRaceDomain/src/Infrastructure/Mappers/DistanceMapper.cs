using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Mappers
{
    /// <summary>
    /// Maps time to distance and back through the samples of a distance parameter: between two
    /// samples the distance is interpolated on a straight line; before the first and after the last
    /// sample the nearest sample holds. Distance is taken to grow with time.
    /// </summary>
    internal sealed class DistanceMapper : IMapper, IDistanceTable
    {
        private readonly object locker = new object();
        private readonly List<long> times = new List<long>();
        private readonly List<double> distances = new List<double>();

        /// <summary>
        /// Adds the samples; samples at or before the last time held are skipped.
        /// </summary>
        public void AddData(int sampleCount, double[] data, long[] time)
        {
            lock (locker)
            {
                for (var i = 0; i < sampleCount; i++)
                {
                    if (double.IsNaN(data[i]) || (times.Count > 0 && time[i] <= times[times.Count - 1]))
                    {
                        continue;
                    }

                    times.Add(time[i]);
                    distances.Add(data[i]);
                }
            }
        }

        public double GetValue(long timestamp)
        {
            lock (locker)
            {
                if (times.Count == 0)
                {
                    return double.NaN;
                }

                var index = times.BinarySearch(timestamp);
                if (index >= 0)
                {
                    return distances[index];
                }

                index = ~index;
                if (index == 0)
                {
                    return distances[0];
                }

                if (index == times.Count)
                {
                    return distances[times.Count - 1];
                }

                var fraction = (double)(timestamp - times[index - 1]) / (times[index] - times[index - 1]);
                return distances[index - 1] + (distances[index] - distances[index - 1]) * fraction;
            }
        }

        public long GetTimestamp(double value)
        {
            lock (locker)
            {
                if (times.Count == 0)
                {
                    throw new InvalidOperationException("The distance mapper holds no distance samples.");
                }

                if (value <= distances[0])
                {
                    return times[0];
                }

                for (var i = 1; i < distances.Count; i++)
                {
                    if (value <= distances[i])
                    {
                        var span = distances[i] - distances[i - 1];
                        var fraction = span == 0 ? 0 : (value - distances[i - 1]) / span;
                        return times[i - 1] + (long)((times[i] - times[i - 1]) * fraction);
                    }
                }

                return times[times.Count - 1];
            }
        }
    }
}
