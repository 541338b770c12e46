/*
 * Copies a multi-binding's values into a new object array, which lets one command parameter carry
 * several bound values; null input gives null, and converting back throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ZenteRix.Plugins.Scatterplot.Dialogs.Converters
{
    /// <summary>
    /// Combines the bound values into an object array.
    /// </summary>
    internal class ObjectArrayMultiValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values?.Clone();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
