using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    /// <summary>
    /// The outcome of resolving a logging configuration to a stored configuration set.
    /// </summary>
    internal interface IResolutionDetails
    {
        PgvConfigurationSetStatus Status { get; set; }
    }
}
