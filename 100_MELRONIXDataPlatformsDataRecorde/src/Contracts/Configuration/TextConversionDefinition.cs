/*
 * Holds a numeric-to-text mapping as a list of input values and a list of strings, plus a default
 * string, under a conversion identifier.
 */
using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration
{
    public class TextConversionDefinition
    {
        public readonly string ConversionIdentifier;
        /// <summary>
        /// The two lists are stored separately, and their lengths are not checked to match, so a
        /// lookup by index must guard against a shorter string list.
        /// </summary>
        public readonly IReadOnlyList<double> InputValues;
        public readonly IReadOnlyList<string> StringValues;
        public readonly string DefaultValue;

        public TextConversionDefinition(string conversionIdentifier, IReadOnlyList<double> inputValues,
            IReadOnlyList<string> stringValues, string defaultValue)
        {
            ConversionIdentifier = conversionIdentifier;
            InputValues = inputValues;
            StringValues = stringValues;
            DefaultValue = defaultValue;
        }
    }
}
