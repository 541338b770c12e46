/*
 * Validation rule that accepts only text of the form 0x followed by hexadecimal digits that fit in
 * a 32-bit int.
 */
using System.Windows;
using System.Windows.Controls;

using ZenteRix.Plugins.Alarm.Properties;

namespace ZenteRix.Plugins.Alarm.Views.ValidationRules
{
    public class EventIdValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            var invalidHexValue = Resources.AlarmPropertiesEventIdValidationRuleInvalidHexValue;
            if (value == null)
            {
                return new ValidationResult(false, invalidHexValue);
            }

            var localValue = value.ToString();
            const string hexPrefix = "0x";
            // The prefix match ignores case, so both 0x1F and 0X1f pass this check.
            if (!localValue.StartsWith(hexPrefix, System.StringComparison.OrdinalIgnoreCase))
            {
                return new ValidationResult(false, invalidHexValue);
            }

            localValue = localValue.Substring(2);
            var number = 0;
            // HexNumber parsing allows surrounding whitespace and up to eight digits: 0x1F gives
            // 31, 0xFFFFFFFF wraps to -1 and still passes, while 0x alone or nine digits fail; the
            // parsed number itself is not kept.
            if (!int.TryParse(localValue, System.Globalization.NumberStyles.HexNumber, null, out number))
            {
                return new ValidationResult(false, invalidHexValue);
            }
            return new ValidationResult(true, null);
        }
    }
}
