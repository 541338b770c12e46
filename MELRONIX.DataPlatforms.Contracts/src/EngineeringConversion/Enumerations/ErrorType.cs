namespace MELRONIX.DataPlatforms.Contracts.EngineeringConversion.Enumerations
{
    /// <summary>
    /// Severity of a logged error.
    /// </summary>
    public enum ErrorType
    {
        Yellow,
        Red
    }
}
