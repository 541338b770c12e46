using System;
using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.Contracts.Specification.Entities
{
    /// <summary>
    /// Shows raw value Values[i] as StringValues[i], any other value as DefaultValue; the value kept
    /// is the raw one.
    /// </summary>
    public class TextConversionInfo : IBaseConversionInfo
    {
        public string Name { get; init; }

        public string Units { get; init; } = string.Empty;

        public string FormatString { get; init; } = string.Empty;

        public IReadOnlyList<double> Values { get; init; } = Array.Empty<double>();

        public IReadOnlyList<string> StringValues { get; init; } = Array.Empty<string>();

        public string DefaultValue { get; init; } = string.Empty;
    }
}
