namespace MELRONIX.DataPlatforms.Contracts.EngineeringConversion
{
    /// <summary>
    /// Samples of one parameter, in time order.
    /// </summary>
    public class SampleColumnDto
    {
        public SampleColumnDto(DoubleSample[] values)
        {
            Values = values;
        }

        public DoubleSample[] Values { get; }
    }
}
