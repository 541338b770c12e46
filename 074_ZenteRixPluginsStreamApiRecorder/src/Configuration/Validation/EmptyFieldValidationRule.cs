/*
 * Rejects a bound text value that is null, empty or only whitespace and returns the resource
 * message as the error; any other string passes.
 */
using System.Globalization;
using System.Windows.Controls;

using ZenteRix.Plugins.StreamApiRecorder.Properties;

namespace ZenteRix.Plugins.StreamApiRecorder.Configuration.Validation
{
    internal class EmptyFieldValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // The cast throws for a value that is not a string.
            if (!string.IsNullOrWhiteSpace((string)value))
            {
                return new ValidationResult(true, null);
            }
            else
            {
                return new ValidationResult(false, Resources.EmptyFieldMessage);
            }
        }
    }
}
