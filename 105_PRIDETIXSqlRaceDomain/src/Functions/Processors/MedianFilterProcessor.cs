using System;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
    /// <summary>
    /// The median of the last windowSize samples up to the timestamp, which removes short glitches;
    /// samples that are not there are left out, and with none the value is NaN.
    /// </summary>
    internal sealed class MedianFilterProcessor
        : WindowedProcessorBase
        , IProcessor
    {
        private bool initialized;

        public MedianFilterProcessor() : base(50000)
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

            var window = CachedValues.Take(Math.Max(0, windowSize)).Where(x => !double.IsNaN(x)).OrderBy(x => x).ToArray();
            if (window.Length == 0)
            {
                return CurrentValue = double.NaN;
            }

            var middle = window.Length / 2;
            return CurrentValue = window.Length % 2 == 1 ? window[middle] : (window[middle - 1] + window[middle]) / 2;
        }
    }
}
