using System;
using System.Collections.Generic;
using MELRONIX.DataPlatforms.Contracts.EngineeringConversion.Enumerations;

namespace MELRONIX.DataPlatforms.Contracts.Specification.Entities
{
    /// <summary>
    /// A parameter as a PGV describes it: how its raw value is stored and converted, and how it is
    /// shown.
    /// </summary>
    public class ParameterCalcInfo
    {
        public string Identifier { get; init; }

        public string Name { get; init; }

        public string AppName { get; init; } = string.Empty;

        public string Description { get; init; } = string.Empty;

        public IReadOnlyList<string> Groups { get; init; } = Array.Empty<string>();

        public string Units { get; init; } = string.Empty;

        /// <summary>
        /// Sets how many bytes the value takes in a row block: 2, 4 or 8. A type without a size
        /// makes its row drop.
        /// </summary>
        public DataType DataType { get; init; }

        public string FormatString { get; init; } = string.Empty;

        public double MinValue { get; init; }

        public double MaxValue { get; init; }

        public double WarningMinValue { get; init; }

        public double WarningMaxValue { get; init; }

        public IReadOnlyList<double> Frequencies { get; init; } = Array.Empty<double>();

        /// <summary>
        /// Row data is on unless set otherwise; synchro data is off unless set.
        /// </summary>
        public bool IncludesRowData { get; init; } = true;

        public bool IncludesSynchroData { get; init; }

        /// <summary>
        /// Any conversion that is not rational passes raw values through unchanged.
        /// </summary>
        public IBaseConversionInfo Conversion { get; init; }
    }
}
