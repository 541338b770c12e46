using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    /// <summary>
    /// What a logger records: the logging configurations of its applications and the row channel
    /// mappings they give.
    /// </summary>
    internal sealed class LoggingConfiguration
    {
        internal List<Pgv> Pgvs { get; } = new List<Pgv>();

        internal RowChannelMappings RowChannelMappings { get; } = new RowChannelMappings();
    }
}
