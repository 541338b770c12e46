/*
 * One parameter's samples as arrays of timestamps, values and statuses, named by the parameter
 * identifier.
 */
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface ITimeSeriesData
    {
        string ParameterIdentifier { get; }
        DataStatusType[] Statuses { get; }
        long[] Timestamps { get; }
        double[] Values { get; }
    }
}
