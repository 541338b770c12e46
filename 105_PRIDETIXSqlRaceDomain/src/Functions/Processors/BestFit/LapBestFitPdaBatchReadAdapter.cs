/*
 * Reads one parameter's samples across a single lap, in batches of at most 10000. SetLap must be
 * called before reading, because the start time and batch end both come from the lap.
 */
using PRIDETIX.SqlRace.Domain.Functions.Processors.Helpers;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors.BestFit
{
    internal sealed class LapBestFitPdaBatchReadAdapter : PdaBatchReadAdapter
    {
        private ILap lap;

        public LapBestFitPdaBatchReadAdapter(ISession session, string parameterName) : base(session.CreateParameterDataAccess(parameterName))
        {
        }

        protected override long CalculationStartTime => lap.StartTime;

        public void SetLap(ILap lap)
        {
            this.lap = lap;
            // Clearing the batch makes the next read start again from the new lap's start time.
            ResetBatch();
        }

        private const int BufferSize = 10000;

        protected override SELNEVO.Core.ParameterValues GetSamplesForBatch(ParameterDataAccessBase parameterDataAccess, long batchStartTime)
        {
            // When the lap has no end time, the batch start is passed as the end.
            return parameterDataAccess.GetSamplesBetween(batchStartTime, lap.EndTime.GetValueOrDefault(batchStartTime), BufferSize);
        }
    }
}
