using MELRONIX.DataPlatforms.Contracts.EngineeringConversion.Enumerations;

namespace MELRONIX.DataPlatforms.Contracts.EngineeringConversion
{
    /// <summary>
    /// A value and its status, both fixed at construction.
    /// </summary>
    public class DoubleSample
    {
        public DoubleSample(double value, DataStatus dataStatus)
        {
            Value = value;
            DataStatus = dataStatus;
        }

        public double Value { get; }
        public DataStatus DataStatus { get; }
    }
}
