namespace PRIDETIX.SqlRace.Domain;

/// <summary>
/// Configuration State Used in NCalc Calcs only
/// </summary>
internal enum ConfigurationState
{
    /// <summary>
    /// Represents a configuration waiting to start.
    /// </summary>
    Waiting = 0,

    /// <summary>
    /// Represents a configuration currently in the process of being added.
    /// </summary>
    Adding = 1
}
