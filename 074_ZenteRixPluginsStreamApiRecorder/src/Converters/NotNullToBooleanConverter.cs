/*
 * Turns any non-null binding value into true and null into false; converting back throws, so it
 * serves only one-way bindings.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ZenteRix.Plugins.StreamApiRecorder.Converters
{
    internal sealed class NotNullToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
