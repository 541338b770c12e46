namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
    /// <summary>
    /// Integral over time in seconds since the first call, by the trapezium rule; NaN values add
    /// nothing.
    /// </summary>
    internal sealed class IntegralProcessor : IProcessor
    {
        private const double NanosecondsPerSecond = 1000000000.0;

        private ParameterDataAccessBase pda;
        private bool hasPrevious;
        private double previousValue;
        private long previousTimestamp;

        public double CurrentValue { get; private set; }

        public double Execute(IExecutionContext executionContext, string parameterId, long timestamp)
        {
            // Made on the first call and reused, so a later call with another parameterId still
            // reads the first parameter.
            if (pda == null)
            {
                pda = executionContext.Session.CreateParameterDataAccess(parameterId);
            }

            return Execute(executionContext, pda.ValueAt(timestamp), timestamp);
        }

        public double Execute(IExecutionContext executionContext, double sampleValue, long timestamp)
        {
            // A NaN sample adds nothing to the intervals on either side of it, yet still becomes
            // the previous point.
            if (hasPrevious && !double.IsNaN(sampleValue) && !double.IsNaN(previousValue))
            {
                // Values 2 and 4 taken 500,000,000 ns apart add (2 + 4) / 2 * 0.5 = 1.5.
                CurrentValue += (sampleValue + previousValue) / 2 * ((timestamp - previousTimestamp) / NanosecondsPerSecond);
            }

            // The first call only records the point, so CurrentValue stays 0.
            hasPrevious = true;
            previousValue = sampleValue;
            previousTimestamp = timestamp;
            return CurrentValue;
        }
    }
}
