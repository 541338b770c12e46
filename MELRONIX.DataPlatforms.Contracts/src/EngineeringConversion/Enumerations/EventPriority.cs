namespace MELRONIX.DataPlatforms.Contracts.EngineeringConversion.Enumerations
{
    /// <summary>
    /// Priority of an event as its description gives it.
    /// </summary>
    public enum EventPriority
    {
        NONE,
        INFORMATIVE,
        CAUTION,
        WARNING,
        PREWARNING,
        NORMAL
    }
}
