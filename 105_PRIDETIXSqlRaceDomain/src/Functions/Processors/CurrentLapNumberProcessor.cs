using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
    /// <summary>
    /// The number of the lap that holds the timestamp; 0 where no lap holds it.
    /// </summary>
    internal sealed class CurrentLapNumberProcessor : IProcessor
    {
        public double CurrentValue { get; private set; }

        public double Execute(IExecutionContext executionContext, long timestamp)
        {
            var lap = executionContext.Session.LapCollection.FindLap(timestamp);
            return CurrentValue = lap?.Number ?? 0;
        }
    }
}
