/*
 * Validation rule that compares a typed time against the bound time of a CustomTimeWrapper,
 * checking it as a start or an end bound depending on IsStart.
 */
using System;
using System.Windows.Controls;

namespace ZenteRix.Plugins.ExportData.Validation
{
    internal class CustomTimeValidation : ValidationRule
    {
        internal bool IsStart { get; set; }
        internal CustomTimeWrapper CustomTimeWrapper { get; set; }

        /// <summary>
        /// Null passes, text that TimeSpan.TryParse rejects fails, and equal times pass both ways,
        /// e.g. a start of 00:05:00 against an end of 00:05:00 is valid. CustomTimeWrapper must be
        /// set before a parsable value arrives.
        /// </summary>
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            if (value == null)
                return ValidationResult.ValidResult;

            TimeSpan timeRead;
            if (!TimeSpan.TryParse(value.ToString(), out timeRead))
                return new ValidationResult(false, "Invalid Format.");

            if (IsStart)
            {
                if (timeRead > CustomTimeWrapper.Time)
                    return new ValidationResult(false, "Start must be less than end.");
            }
            else
            {
                if (timeRead < CustomTimeWrapper.Time)
                    return new ValidationResult(false, "End must be greater than start.");
            }
            return ValidationResult.ValidResult;
        }
    }
}
