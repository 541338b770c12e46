/*
 * Converts a bound value to a bool that is true only for a non-empty string; null, empty and any
 * non-string value give false.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ZenteRix.Plugins.VideoDisplay.Converters
{
    internal class TooltipEnabledConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                // Whitespace-only text still counts as non-empty.
                return !string.IsNullOrEmpty(value as string);
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
