/*
 * Batch reader that fetches a fixed number of samples at a time, stepping forward from a start
 * time fixed at construction. Each later batch starts where the base class says, just after the
 * last timestamp read.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors.Helpers
{
    internal sealed class ConstantSizePdaBatchReadAdapter : PdaBatchReadAdapter
    {
        private readonly int batchSize;

        public ConstantSizePdaBatchReadAdapter(ParameterDataAccessBase parameterDataAccess, long calculationStartTime, int batchSize) : base(parameterDataAccess)
        {
            CalculationStartTime = calculationStartTime;
            this.batchSize = batchSize;
        }

        protected override long CalculationStartTime { get; }

        protected override ParameterValues GetSamplesForBatch(ParameterDataAccessBase parameterDataAccess, long batchStartTime)
        {
            // Asks for batchSize samples going forward from the batch start time.
            return parameterDataAccess.GetSamples(batchSize, batchStartTime, StepDirection.Forward);
        }
    }
}
