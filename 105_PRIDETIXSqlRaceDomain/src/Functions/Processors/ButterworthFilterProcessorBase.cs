using System;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
    /// <summary>
    /// A second order Butterworth filter (bilinear transform) with its cut off in Hz. The sample
    /// rate comes from the time between successive calls, so the coefficients follow the rate the
    /// function runs at. The first value primes the filter and is passed through; NaN inputs give
    /// NaN and leave the history as it was.
    /// </summary>
    internal abstract class ButterworthFilterProcessorBase : IProcessor
    {
        private const double NanosecondsPerSecond = 1000000000.0;
        private static readonly double Q = 1 / Math.Sqrt(2);

        private ParameterDataAccessBase pda;
        private bool primed;
        private long previousTimestamp;
        private double x1, x2, y1, y2;

        public double CurrentValue { get; private set; }

        public double Execute(IExecutionContext executionContext, string parameterId, double frequency, long timestamp)
        {
            if (pda == null)
            {
                pda = executionContext.Session.CreateParameterDataAccess(parameterId);
            }

            return Execute(executionContext, pda.ValueAt(timestamp), frequency, timestamp);
        }

        public double Execute(IExecutionContext executionContext, double sampleValue, double frequency, long timestamp)
        {
            if (double.IsNaN(sampleValue))
            {
                return CurrentValue = double.NaN;
            }

            if (!primed || timestamp <= previousTimestamp)
            {
                primed = true;
                previousTimestamp = timestamp;
                x1 = x2 = sampleValue;
                y1 = y2 = PrimedOutput(sampleValue);
                return CurrentValue = y1;
            }

            var sampleRate = NanosecondsPerSecond / (timestamp - previousTimestamp);
            var w0 = 2 * Math.PI * frequency / sampleRate;
            var cosW0 = Math.Cos(w0);
            var alpha = Math.Sin(w0) / (2 * Q);
            GetNumerator(cosW0, out var b0, out var b1, out var b2);
            var a0 = 1 + alpha;
            var a1 = -2 * cosW0;
            var a2 = 1 - alpha;

            var output = (b0 * sampleValue + b1 * x1 + b2 * x2 - a1 * y1 - a2 * y2) / a0;

            x2 = x1;
            x1 = sampleValue;
            y2 = y1;
            y1 = output;
            previousTimestamp = timestamp;
            return CurrentValue = output;
        }

        /// <summary>
        /// The output the filter is settled at for a constant input.
        /// </summary>
        protected abstract double PrimedOutput(double sampleValue);

        protected abstract void GetNumerator(double cosW0, out double b0, out double b1, out double b2);
    }
}
