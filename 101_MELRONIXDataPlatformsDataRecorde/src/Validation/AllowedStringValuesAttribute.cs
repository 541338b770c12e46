/*
 * Data-annotation validation that accepts a string only if it equals one of the values given to
 * the attribute, ignoring case.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Validation
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property)]
    public sealed class AllowedStringValuesAttribute : ValidationAttribute
    {
        private readonly string[] allowedValues;
        public AllowedStringValuesAttribute(params string[] allowedValues)
        {
            this.allowedValues = allowedValues;
        }
        public override bool IsValid(object value)
        {
            // Null, empty and non-string values pass, so missing input is left to other checks;
            // for example "csv" passes against the values "CSV" and "Json", but "xml" fails.
            if (value is not string stringValue || string.IsNullOrEmpty(stringValue))
            {
                return true;
            }
            return allowedValues.Any(allowed => string.Equals(allowed, stringValue, StringComparison.OrdinalIgnoreCase));
        }
        public override string FormatErrorMessage(string name) =>
            this.ErrorMessage
            ?? $"{name} must be one of: {string.Join(", ", allowedValues)} (case-insensitive).";
    }
}
