namespace MELRONIX.DataPlatforms.Contracts.EngineeringConversion
{
    /// <summary>
    /// Samples of several parameters at one time.
    /// </summary>
    public class SampleRowDto
    {
        public SampleRowDto(DoubleSample[] values)
        {
            Values = values;
        }

        public DoubleSample[] Values { get; }
    }
}
