/*
 * Formats a millisecond count as seconds text with an "s" suffix: 1500 becomes "1.5s" and 2000
 * becomes "2s".
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ZenteRix.Plugins.VideoDisplay.Converters
{
    internal class VideoOffsetToSecConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed long; an int or null makes the cast throw. The number is
            // formatted with the current culture.
            return ((long)value / 1000.0).ToString() + "s";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
