using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
    /// <summary>
    /// The parameter's value in another lap at the same sample count into the lap: offset -1 reads
    /// the previous lap's n-th sample when the current one is the n-th of its lap. NaN when either
    /// lap is missing or the other lap has fewer samples.
    /// </summary>
    internal sealed class IndexBySampleProcessor : IProcessor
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

            var samplesIntoLap = (int)pda.GetSamplesCount(currentLap.StartTime, timestamp);
            if (samplesIntoLap == 0)
            {
                return CurrentValue = double.NaN;
            }

            var values = pda.GetSamples(samplesIntoLap, targetLap.StartTime, StepDirection.Forward);
            var endTime = targetLap.EndTimeUnbounded ?? long.MaxValue;
            var index = samplesIntoLap - 1;
            return CurrentValue = values.SampleCount > index && values.Timestamp[index] <= endTime ? values.Data[index] : double.NaN;
        }
    }
}
