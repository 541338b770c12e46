/*
 * Checks a function definition's output parameters and collects readable error messages into a
 * FunctionValidationResults. A definition with no output parameters gets a single error and the
 * checks stop there. Otherwise each parameter is checked for a name, a conversion function name,
 * an application name, and minimum and maximum display limits that parse in the parameter's
 * format. Only when both limits parse are they compared, and the minimum must be strictly below
 * the maximum.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ZenteRix.Plugins.FunctionEditor.Interfaces;

namespace ZenteRix.Plugins.FunctionEditor.Validation
{
    internal sealed class FdlV1FunctionValidator : IFdlV1FunctionValidator
    {
        public FunctionValidationResults Validate(IFunctionDefinitionController functionDefinitionController)
        {
            var results = new FunctionValidationResults();
            var functionName = functionDefinitionController.Name;

            if (!functionDefinitionController.OutputParameterDefinitions.Any())
            {
                results.AddFormat("Function: {0} does not contain any output parameters.", functionName);
                return results;
            }

            foreach (var op in functionDefinitionController.OutputParameterDefinitions)
            {
                // Only an exactly empty name matches here. A null name does not equal string.Empty
                // and is not reported. The same holds for the two checks below.
                if (op.Name == string.Empty)
                {
                    results.AddFormat("Function ({0}) output parameters must have their name set.", functionName);
                }

                var opName = op.Name;

                if (op.ConversionFunctionName == string.Empty)
                {
                    results.AddFormat("Function output parameter: {0} must have conversion function name set.", opName);
                }
                if (op.ApplicationName == string.Empty)
                {
                    results.AddFormat("Function output parameter: {0} must have application name set.", opName);
                }

                // This flag keeps ConvertDisplayLimitToDouble from running on a limit that failed
                // IsValidDisplayLimit, because its Parse calls throw on such input.
                var minMaxValid = true;

                if (!this.IsValidDisplayLimit(op.FormatOverride, op.MinimumValue))
                {
                    results.AddFormat(
                        this.IsHexFormat(op.FormatOverride)
                            ? "Function output parameter: {0} minimum value is not a valid hexadecimal value."
                            : "Function output parameter: {0} minimum value is not a valid numeric value.",
                        opName);
                    minMaxValid = false;
                }

                if (!this.IsValidDisplayLimit(op.FormatOverride, op.MaximumValue))
                {
                    results.AddFormat(
                        this.IsHexFormat(op.FormatOverride)
                            ? "Function output parameter: {0} maximum value is not a valid hexadecimal value."
                            : "Function output parameter: {0} maximum value is not a valid numeric value.",
                        opName);
                    minMaxValid = false;
                }

                if (minMaxValid)
                {
                    var min = this.ConvertDisplayLimitToDouble(op.FormatOverride, op.MinimumValue);
                    var max = this.ConvertDisplayLimitToDouble(op.FormatOverride, op.MaximumValue);

                    // Equal limits are rejected, e.g. min "10" and max "10". In a hex format, min
                    // "FF" and max "100" become 255 and 256, which passes.
                    if (min >= max)
                    {
                        results.AddFormat("Function output parameter: {0} minimum value must be less than the maximum value.", opName);
                    }
                }
            }

            return results;
        }

        double ConvertDisplayLimitToDouble(string format, string limit)
        {
            if (string.IsNullOrEmpty(limit))
            {
                return 0;
            }

            // In hex formats the limits are parsed as unsigned hex ints, e.g. "FF" gives 255; otherwise
            // they are parsed as invariant-culture doubles, e.g. "1.5".
            return this.IsHexFormat(format) ? uint.Parse(limit, NumberStyles.HexNumber) : double.Parse(limit, CultureInfo.InvariantCulture);
        }
        bool IsHexFormat(string format)
        {
            // A format counts as hex when it ends in x, ignoring case. For example "Hex" becomes
            // "hex" and matches, while "0.00 x 10e" ends in e and does not.
            return !string.IsNullOrEmpty(format) && format.ToLower().EndsWith("x", StringComparison.Ordinal);
        }
        bool IsValidDisplayLimit(string format, string limit)
        {
            if (string.IsNullOrEmpty(limit))
            {
                return false;
            }

            // A hex limit must be hex digits only and must fit int.TryParse with HexNumber, so a
            // nine-digit value such as "100000000" is rejected. A decimal limit may contain only
            // digits, '.' and '-', so "1e5" and "+1" are rejected even though double parsing
            // accepts them. A lone "-" passes the pattern but fails TryParse.
            return this.IsHexFormat(format)
                ? Regex.IsMatch(limit, @"^[a-fA-F0-9]+$") && int.TryParse(limit, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out _)
                : Regex.IsMatch(limit, @"^[0-9.-]+$") && double.TryParse(limit, NumberStyles.Float, CultureInfo.InvariantCulture, out _);
        }
    }
}
