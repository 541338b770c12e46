using System.Linq;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
    /// <summary>
    /// The time of a lap in seconds. A lap number above zero names the lap, otherwise the lap that
    /// holds the timestamp is used; a lap not yet finished gives the time into it so far. NaN when
    /// there is no such lap.
    /// </summary>
    internal sealed class LapTimeProcessor : IProcessor
    {
        private const double NanosecondsPerSecond = 1000000000.0;

        public double CurrentValue { get; private set; }

        public double Execute(IExecutionContext executionContext, long lapNumber, long timestamp)
        {
            var laps = executionContext.Session.LapCollection;
            var lap = lapNumber > 0 ? laps.FirstOrDefault(x => x.Number == lapNumber) : laps.FindLap(timestamp);
            if (lap == null)
            {
                return CurrentValue = double.NaN;
            }

            var endTime = lap.EndTimeUnbounded ?? timestamp;
            return CurrentValue = (endTime - lap.StartTime) / NanosecondsPerSecond;
        }
    }
}
