using System.Linq;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
    /// <summary>
    /// The parameter's value in another lap at the same time into the lap: offset -1 reads the
    /// previous lap at the current lap time. NaN when either lap is missing.
    /// </summary>
    internal sealed class IndexByTimeProcessor : IProcessor
    {
        private ParameterDataAccessBase pda;

        public double CurrentValue { get; private set; }

        public double Execute(IExecutionContext executionContext, string parameterId, double offset, long timestamp)
        {
            if (pda == null)
            {
                pda = executionContext.Session.CreateParameterDataAccess(parameterId);
            }

            var laps = executionContext.Session.LapCollection;
            var currentLap = laps.FindLap(timestamp);
            var targetLap = currentLap == null ? null : laps.FirstOrDefault(x => x.Number == currentLap.Number + (int)offset);
            if (targetLap == null)
            {
                return CurrentValue = double.NaN;
            }

            return CurrentValue = pda.ValueAt(targetLap.StartTime + (timestamp - currentLap.StartTime));
        }
    }
}
