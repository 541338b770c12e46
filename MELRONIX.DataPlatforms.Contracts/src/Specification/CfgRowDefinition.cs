using System;
using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.Contracts.Specification
{
    /// <summary>
    /// One logged row: the identifiers of the PGV's parameters it holds, in logged order.
    /// </summary>
    public class CfgRowDefinition
    {
        public ushort PgvId { get; init; }

        public ushort RowId { get; init; }

        public IReadOnlyList<string> Parameters { get; init; } = Array.Empty<string>();
    }
}
