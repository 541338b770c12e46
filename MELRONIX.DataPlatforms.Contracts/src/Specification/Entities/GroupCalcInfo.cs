using System;
using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.Contracts.Specification.Entities
{
    /// <summary>
    /// A parameter group with its child groups.
    /// </summary>
    public class GroupCalcInfo
    {
        public string Identifier { get; init; }

        public string Name { get; init; }

        public string AppName { get; init; } = string.Empty;

        public string Description { get; init; } = string.Empty;

        /// <summary>
        /// Defaults to empty, so a leaf group needs no null check. Groups may nest to any depth.
        /// </summary>
        public IReadOnlyList<GroupCalcInfo> Groups { get; init; } = Array.Empty<GroupCalcInfo>();
    }
}
