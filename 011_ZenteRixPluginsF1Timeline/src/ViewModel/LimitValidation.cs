/*
 * WPF validation rule that accepts a text value only if it parses as an integer from 0 to 20
 * inclusive; otherwise it returns a failure message naming the bounds.
 */
using System.Windows.Controls;
using System.Globalization;

namespace ZenteRix.Plugins.F1Timeline.ViewModel
{
    public class LimitValidation : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var limitLowerBound = 0;
            var limitUpperBound = 20;
            //For the value returned from the textbox, we must convert it back to string to get int
            bool isInt = int.TryParse((string)value, out var valueAsInt);

            // Examples: "7" and "0" pass, "21" and "-1" fail the range check, and "abc" fails as
            // non-numeric.
            if (!isInt)
            {
                return new ValidationResult(false, $"The Session Details Tooltip Limit must be a number between {limitLowerBound} and {limitUpperBound}, not a string {value}.");
            }
            else if (valueAsInt >= limitLowerBound && valueAsInt <= limitUpperBound)
            {
                return new ValidationResult(true, "");
            }

            return new ValidationResult(false, $"The Session Details Tooltip Limit cannot be <= {limitLowerBound} or > {limitUpperBound}.");
        }
    }
}
