/*
 * Converts between colour strings and WPF Color values for bindings. Parsing uses the static
 * ColorConverter call, and formatting back goes through one shared instance.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace ZenteRix.Plugins.ErrorDisplay.Converters
{
    sealed class StringToColorValueConverter : IValueConverter
    {
        private static readonly ColorConverter Converter = new ColorConverter();

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A null value throws at ToString and an unparseable string throws in the parser.
                // Both cases end in UnsetValue rather than an exception.
                return ColorConverter.ConvertFromString(value.ToString());
            }
            catch
            {
                return DependencyProperty.UnsetValue;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Converter.ConvertToString(value);
        }

        #endregion
    }
}
