using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
    internal static class ProcessorPdaExtensions
    {
        /// <summary>
        /// The value of the last sample at or before the timestamp; NaN when there is none.
        /// </summary>
        public static double ValueAt(this ParameterDataAccessBase pda, long timestamp)
        {
            var values = pda.GetSamples(1, timestamp, StepDirection.Reverse);
            return values.SampleCount > 0 && values.DataStatus[0] != DataStatusType.Missing ? values.Data[0] : double.NaN;
        }
    }
}
