using PRIDETIX.SqlRace.Domain.Infrastructure.Mappers;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
    /// <summary>
    /// The distance covered since the start of the lap that holds the timestamp, read from the
    /// session's distance parameter; NaN where no lap holds it.
    /// </summary>
    internal sealed class DistanceIntoLapProcessor : IProcessor
    {
        private ParameterDataAccessBase distancePda;

        public double CurrentValue { get; private set; }

        public double Execute(IExecutionContext executionContext, long timestamp)
        {
            var lap = executionContext.Session.LapCollection.FindLap(timestamp);
            if (lap == null)
            {
                return CurrentValue = double.NaN;
            }

            if (distancePda == null)
            {
                distancePda = executionContext.Session.CreateParameterDataAccess(MapperBuilder.Instance.DefaultDistanceParameter);
            }

            return CurrentValue = distancePda.ValueAt(timestamp) - distancePda.ValueAt(lap.StartTime);
        }
    }
}
