namespace MELRONIX.DataPlatforms.Contracts.EngineeringConversion.Enumerations
{
    /// <summary>
    /// Whether an error is active or has been reset.
    /// </summary>
    public enum ErrorStatus
    {
        Active,
        Reset
    }
}
