using System;
using System.Collections.Generic;
using MELRONIX.DataPlatforms.Contracts.Specification.Entities;

namespace MELRONIX.DataPlatforms.Contracts.Specification
{
    /// <summary>
    /// A PGV file (named by its id as four hex digits, .pgv): the parameters, events and groups of
    /// one program version of a logged unit.
    /// </summary>
    public class PgvDefinition
    {
        public IReadOnlyList<ParameterCalcInfo> Parameters { get; init; } = Array.Empty<ParameterCalcInfo>();

        public IReadOnlyList<EventDescriptionInfo> Events { get; init; } = Array.Empty<EventDescriptionInfo>();

        public IReadOnlyList<GroupCalcInfo> Groups { get; init; } = Array.Empty<GroupCalcInfo>();
    }
}
