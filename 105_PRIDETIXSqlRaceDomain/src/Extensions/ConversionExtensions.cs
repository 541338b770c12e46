/*
 * Fluent setters for conversions. Each one checks the string's length through ValidationHelper
 * (150 for the name, 50 for units and format string), assigns it to the same object and returns
 * that object typed as T, so calls chain on derived conversion types.
 */
namespace PRIDETIX.SqlRace.Domain.Extensions
{
    public static class ConversionExtensions
    {
        public static T Name<T>(this T self, string name) where T : ConversionBase
        {
            ValidationHelper.ValidateArgumentLength(name, nameof(name), 150);
            self.Name = name;
            return self;
        }

        public static T Units<T>(this T self, string units) where T : ConversionBase
        {
            ValidationHelper.ValidateArgumentLength(units, nameof(units), 50);
            self.Units = units;
            return self;
        }

        public static T FormatString<T>(this T self, string formatString) where T : ConversionBase
        {
            ValidationHelper.ValidateArgumentLength(formatString, nameof(formatString),
                50);
            self.FormatString = formatString;
            return self;
        }
    }
}
