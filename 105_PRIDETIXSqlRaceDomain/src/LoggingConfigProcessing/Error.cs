namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    /// <summary>
    /// An error definition of a logging configuration.
    /// </summary>
    internal sealed class Error
    {
        internal string Name { get; set; }

        internal string Description { get; set; }
    }
}
