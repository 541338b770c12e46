// Stand-in for ActiproSoftware.Windows.OneWayValueConverterBase (Actipro WPF shared library): a value converter for one-way bindings; converting back is not supported.
using System;
using System.Globalization;
using System.Windows.Data;

namespace ActiproSoftware.Windows
{
    public abstract class OneWayValueConverterBase : IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException($"{GetType().Name} converts one way only.");
        }
    }
}
