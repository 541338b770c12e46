/*
 * Times work and passes results in milliseconds to logging delegates. The StartNew overload taking
 * a value action starts a stopwatch for LogTime(name). The overload taking a timeseries action
 * starts no stopwatch and serves only the explicit-timestamp LogTime.
 */
using System;
using PRIDETIX.OCS.Metrics;

namespace PRIDETIX.SqlRace.Common.Performance
{
    internal class MetricsTimer : IMetricsTimer
    {
        private readonly Action<string, long, double, string> logTimeseries;
        private readonly Action<string, double, string> logData;
        private readonly PreciseStopwatch stopwatch;

        private MetricsTimer(Action<string, long, double, string> logTimeseries)
        {
            this.logTimeseries = logTimeseries;
        }

        private MetricsTimer(Action<string, double, string> logData)
        {
            this.logData = logData;
            stopwatch = PreciseStopwatch.StartNew();
        }

        internal static MetricsTimer StartNew(Action<string, long, double, string> logData)
        {
            return new MetricsTimer(logData);
        }

        internal static MetricsTimer StartNew(Action<string, double, string> logData)
        {
            return new MetricsTimer(logData);
        }

        public double LogTime(string name)
        {
            // Needs a timer from the value-action StartNew, since only that one has a stopwatch;
            // an elapsed 2,500,000 ns gives 2.5.
            var value = stopwatch.ElapsedNanoSeconds / 1e6;

            if (logData != null)
            {
                logData(name, value, "ms");
            }

            return value;
        }

        public void LogTime(string name, long timestamp, double val)
        {
            // On a timer with no timeseries action the call does nothing.
            if (logTimeseries != null)
            {
                logTimeseries(name, timestamp, val, "ms");
            }
        }
    }
}
