using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
    /// <summary>
    /// Keeps the values of the last samples of a parameter up to a timestamp, newest first in
    /// CachedValues, for processors that compute over a window of samples. The window is at most
    /// the size given to the constructor.
    /// </summary>
    internal abstract class WindowedProcessorBase
    {
        private readonly int maximumWindowSize;
        private ParameterDataAccessBase parameterDataAccess;
        private int windowSize;

        protected WindowedProcessorBase(int maximumWindowSize)
        {
            this.maximumWindowSize = maximumWindowSize;
            CachedValues = new double[maximumWindowSize];
        }

        /// <summary>
        /// Newest first; entries past the samples found are NaN.
        /// </summary>
        protected double[] CachedValues { get; }

        protected void Initialize(ParameterDataAccessBase pda, int requestedWindowSize, long timestamp, bool fillCache)
        {
            parameterDataAccess = pda;
            windowSize = requestedWindowSize < 0 ? 0 : System.Math.Min(requestedWindowSize, maximumWindowSize);
            if (fillCache)
            {
                FillCache(timestamp);
            }
        }

        /// <summary>
        /// Reads the window of samples at or before the timestamp.
        /// </summary>
        protected void FillCache(long timestamp)
        {
            var values = parameterDataAccess.GetSamples(windowSize, timestamp, StepDirection.Reverse);
            for (var i = 0; i < windowSize; i++)
            {
                CachedValues[i] = i < values.SampleCount && values.DataStatus[i] != DataStatusType.Missing ? values.Data[i] : double.NaN;
            }
        }
    }
}
