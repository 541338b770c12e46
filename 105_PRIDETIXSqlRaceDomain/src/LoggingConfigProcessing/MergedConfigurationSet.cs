namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    /// <summary>
    /// The configuration sets of several logging configurations merged into one.
    /// </summary>
    internal sealed class MergedConfigurationSet
    {
    }
}
