/*
 * Immutable pair of a data status and a nullable value, so a missing value still carries its
 * status.
 */
using SELNEVO.Core;

namespace ZenteRix.Plugins.WaveformDisplay.Models
{
    public struct ParameterValue
    {
        public ParameterValue(DataStatusType status, double? value)
        {
            Status = status;
            Value = value;
        }
        public DataStatusType Status { get; }
        public double? Value { get; }
    }
}
