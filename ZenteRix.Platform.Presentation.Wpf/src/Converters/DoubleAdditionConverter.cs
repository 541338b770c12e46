using System;
using System.Globalization;
using System.Windows.Data;

namespace ZenteRix.Platform.Presentation.Wpf.Converters
{
    /// <summary>
    /// Adds the parameter to the value; converting back takes it off again.
    /// </summary>
    public sealed class DoubleAdditionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both operands are read with the binding's culture, and a null parameter counts as 0.
            // Example: value 10 and parameter "2.5" give 12.5.
            return ChangeType(System.Convert.ToDouble(value, culture) + System.Convert.ToDouble(parameter, culture), targetType, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ChangeType(System.Convert.ToDouble(value, culture) - System.Convert.ToDouble(parameter, culture), targetType, culture);
        }

        private static object ChangeType(double value, Type targetType, CultureInfo culture)
        {
            // An object target gets the double as it is. Other targets are converted, so with int
            // as the target 12.5 rounds to even and gives 12.
            return targetType == typeof(object) ? value : System.Convert.ChangeType(value, targetType, culture);
        }
    }
}
