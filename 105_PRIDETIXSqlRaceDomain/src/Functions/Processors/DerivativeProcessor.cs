namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
    /// <summary>
    /// Rate of change per second between the previous call's value and this one; NaN on the first
    /// call and when the timestamp has not moved.
    /// </summary>
    internal sealed class DerivativeProcessor : IProcessor
    {
        private const double NanosecondsPerSecond = 1000000000.0;

        private ParameterDataAccessBase pda;
        private bool hasPrevious;
        private double previousValue;
        private long previousTimestamp;

        public double CurrentValue { get; private set; }

        public double Execute(IExecutionContext executionContext, string parameterId, long timestamp)
        {
            if (pda == null)
            {
                pda = executionContext.Session.CreateParameterDataAccess(parameterId);
            }

            return Execute(executionContext, pda.ValueAt(timestamp), timestamp);
        }

        public double Execute(IExecutionContext executionContext, double sampleValue, long timestamp)
        {
            CurrentValue = hasPrevious && timestamp != previousTimestamp
                ? (sampleValue - previousValue) / ((timestamp - previousTimestamp) / NanosecondsPerSecond)
                : double.NaN;

            hasPrevious = true;
            previousValue = sampleValue;
            previousTimestamp = timestamp;
            return CurrentValue;
        }
    }
}
