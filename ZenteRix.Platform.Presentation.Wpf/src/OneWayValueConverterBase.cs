using System;
using System.Globalization;
using System.Windows.Data;

namespace ZenteRix
{
    /// <summary>
    /// A converter for one-way bindings: converting back is not supported.
    /// </summary>
    public abstract class OneWayValueConverterBase : IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException($"{GetType().Name} converts one way only.");
        }
    }
}
