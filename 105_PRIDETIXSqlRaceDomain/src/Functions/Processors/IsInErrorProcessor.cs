using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
    /// <summary>
    /// 1 when the parameter has no good sample at the timestamp (none at all, or one whose status
    /// does not mark a sample), otherwise 0.
    /// </summary>
    internal sealed class IsInErrorProcessor : IProcessor
    {
        private ParameterDataAccessBase pda;

        public double CurrentValue { get; private set; }

        public double Execute(IExecutionContext executionContext, string parameterId, long timestamp)
        {
            if (pda == null)
            {
                pda = executionContext.Session.CreateParameterDataAccess(parameterId);
            }

            var values = pda.GetSamples(1, timestamp, StepDirection.Reverse);
            var inError = values.SampleCount == 0 || (values.DataStatus[0] & DataStatusType.Sample) == 0 || double.IsNaN(values.Data[0]);
            return CurrentValue = inError ? 1.0 : 0.0;
        }
    }
}
