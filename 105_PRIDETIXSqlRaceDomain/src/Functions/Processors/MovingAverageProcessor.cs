using System;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
    /// <summary>
    /// The mean of the last windowSize samples up to the timestamp; samples that are not there are
    /// left out, and with none the value is NaN.
    /// </summary>
    internal sealed class MovingAverageProcessor
        : WindowedProcessorBase
        , IProcessor
    {
        private bool initialized;

        public MovingAverageProcessor() : base(50000)
        {
        }

        public double CurrentValue { get; private set; }

        public double Execute(IExecutionContext executionContext, string parameterId, int windowSize, long timestamp)
        {
            if (!initialized)
            {
                Initialize(executionContext.Session.CreateParameterDataAccess(parameterId), windowSize, timestamp, true);
                initialized = true;
            }
            else
            {
                FillCache(timestamp);
            }

            var window = CachedValues.Take(Math.Max(0, windowSize)).Where(x => !double.IsNaN(x)).ToArray();
            return CurrentValue = window.Length == 0 ? double.NaN : window.Average();
        }
    }
}
