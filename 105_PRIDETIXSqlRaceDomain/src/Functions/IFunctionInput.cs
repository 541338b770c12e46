/*
 * Function input made up of a timestamp array, a status array and one value array per entry in
 * Values. InputParameterIndexes maps a parameter identifier to its position in Values.
 */
using System.Collections.Generic;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    public interface IFunctionInput
    {
        IReadOnlyDictionary<string, int> InputParameterIndexes { get; }
        DataStatusType[] Statuses { get; }
        long[] Timestamps { get; }
        IReadOnlyList<double[]> Values { get; }
    }
}
