namespace MELRONIX.DataPlatforms.Contracts.EngineeringConversion.Enumerations
{
    /// <summary>
    /// Quality of a converted sample.
    /// </summary>
    public enum DataStatus
    {
        Ok,
        Invalid,
        Error
    }
}
