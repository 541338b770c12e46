namespace PRIDETIX.SqlRace.Functions.Interfaces.Enums;

/// <summary>
/// How a function is run. Live and Historical results are kept in memory unless stored in the
/// session; RealTime reads statistics only up to the current timestamp. Continuous and Metrics are
/// the modes the application's function editor and displays set.
/// </summary>
public enum FunctionMode
{
    Live,
    Historical,
    RealTime,
    Continuous,
    Metrics
}
