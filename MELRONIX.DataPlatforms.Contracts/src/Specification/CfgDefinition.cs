using System;
using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.Contracts.Specification
{
    /// <summary>
    /// A CFG file (named by its id as eight hex digits, .cfg): the rows the logger writes.
    /// </summary>
    public class CfgDefinition
    {
        public IReadOnlyList<CfgRowDefinition> Rows { get; init; } = Array.Empty<CfgRowDefinition>();
    }
}
