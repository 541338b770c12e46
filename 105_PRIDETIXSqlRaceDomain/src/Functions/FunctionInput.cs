using System.Collections.Generic;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// Input rows for a function: one timestamp and status per row, one value column per input
    /// parameter, found by identifier through InputParameterIndexes.
    /// </summary>
    public sealed class FunctionInput : IFunctionInput
    {
        public FunctionInput(long[] timestamps, IReadOnlyList<double[]> values, DataStatusType[] statuses, IReadOnlyDictionary<string, int> inputParameterIndexes)
        {
            Timestamps = timestamps;
            Values = values;
            Statuses = statuses;
            InputParameterIndexes = inputParameterIndexes;
        }

        public IReadOnlyDictionary<string, int> InputParameterIndexes { get; }

        public DataStatusType[] Statuses { get; }

        public long[] Timestamps { get; }

        public IReadOnlyList<double[]> Values { get; }
    }
}
