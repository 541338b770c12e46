/*
 * Converts a timestamp to seconds by treating it as nanoseconds; the execution context is ignored.
 */
using PRIDETIX.SqlRace.Functions.Types;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
    internal sealed class TimeOfDayProcessor : IProcessor
    {
        public TimeOfDayProcessor()
        {
            CurrentValue = 0;
        }

        public double CurrentValue { get; }

        public double Execute(IExecutionContext executionContext, long timestamp)
        {
            // For example, 3600000000000 becomes 3600.
            return timestamp / 1000000000.0;
        }
    }
}
