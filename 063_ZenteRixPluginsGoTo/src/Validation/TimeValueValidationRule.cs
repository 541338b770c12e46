/*
 * WPF validation rule that accepts null, and any value whose string form TimeSpan.TryParse can
 * read. Any other value fails with "Invalid Format.".
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace ZenteRix.Plugins.GoTo.Validation;

internal class TimeValueValidationRule : ValidationRule
{
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        if (value is null)
        {
            return ValidationResult.ValidResult;
        }

        // For example "01:30:00" passes and "abc" fails; the parsed result is discarded.
        if (!TimeSpan.TryParse(value.ToString(), out _))
        {
            return new ValidationResult(false, "Invalid Format.");
        }

        return ValidationResult.ValidResult;
    }
}
