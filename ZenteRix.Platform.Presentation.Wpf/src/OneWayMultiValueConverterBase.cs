using System;
using System.Globalization;
using System.Windows.Data;

namespace ZenteRix
{
    /// <summary>
    /// A multi-value converter for one-way bindings: converting back is not supported.
    /// </summary>
    public abstract class OneWayMultiValueConverterBase : IMultiValueConverter
    {
        public abstract object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException($"{GetType().Name} converts one way only.");
        }
    }
}
