using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    /// <summary>
    /// The configuration sets of several logging configurations merged into one.
    /// </summary>
    internal sealed class MergedConfigurationSet
    {
        internal List<PgvInfo> PgvInfos { get; } = new List<PgvInfo>();

        internal ConfigurationSetData ConfigurationSetData { get; } = new ConfigurationSetData();
    }
}
