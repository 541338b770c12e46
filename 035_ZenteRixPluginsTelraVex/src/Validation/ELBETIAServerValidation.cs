/*
 * A WPF ValidationRule for the server address. A null value passes. Otherwise the value's text is
 * lower-cased and must start, by ordinal comparison, with Resources.ELBETIAServerPrefix, or the
 * rule fails with the invalid-URL message.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using ZenteRix.Plugins.TelraVex.Interfaces;
using ZenteRix.Plugins.TelraVex.Properties;
using ZenteRix.Api.Presentation;

namespace ZenteRix.Plugins.TelraVex.Validation
{
    internal class ELBETIAServerValidation : ValidationRule
    {   
        public override ValidationResult Validate(object value,
            CultureInfo cultureInfo)
        {
            if (value != null && !value.ToString().ToLower().StartsWith(Resources.ELBETIAServerPrefix, StringComparison.Ordinal))
            {
                return new ValidationResult(false,
                    Resources.ELBETIAInvalidUrlMessage);

            }
            return new ValidationResult(true, null);
        }
    }
}
