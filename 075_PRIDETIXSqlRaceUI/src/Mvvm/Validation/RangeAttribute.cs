using System;
using System.Globalization;

namespace PRIDETIX.SqlRace.UI.Mvvm.Validation
{
    /// <summary>
    /// The value, a number or a string holding one, must lie between Minimum and Maximum
    /// (inclusive). An unset value passes; Required checks that.
    /// </summary>
    internal class RangeAttribute : ValidationAttribute
    {
        public RangeAttribute(int minimum, int maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        public int Minimum { get; }

        public int Maximum { get; }

        protected override bool IsValid(object value, ValidationContext validationContext)
        {
            if (value == null || (value is string text && text.Length == 0))
            {
                return true;
            }

            long number;
            if (value is string s)
            {
                if (!long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                {
                    return false;
                }
            }
            else
            {
                number = Convert.ToInt64(value, CultureInfo.InvariantCulture);
            }

            return number >= Minimum && number <= Maximum;
        }
    }
}
