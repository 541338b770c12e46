/*
 * WPF value converter that maps a boolean binding to a brush: true gives gray and false gives
 * white. Converting back is not supported and throws.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace ZenteRix.Plugins.F1Timeline.Converters
{
    [ExcludeFromCodeCoverage]
    internal class BooleanToGrayedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast throws on a null or non-boolean value instead of falling back to
            // white.
            if ((bool)value)
            {
                return Brushes.Gray;
            }
            return Brushes.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
