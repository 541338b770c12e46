using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    /// <summary>
    /// A parameter group of a logging configuration.
    /// </summary>
    internal sealed class Group
    {
        internal string Name { get; set; }

        internal IEnumerable<string> ParameterNames { get; set; } = new List<string>();
    }
}
