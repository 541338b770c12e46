using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;
using ZenteRix.Plugins.Scatterplot.Dialogs.Configuration;

namespace ZenteRix.Plugins.Scatterplot.Dialogs.Converters
{
    /// <summary>
    /// Converts a bool value to a <see cref="LineType" /> enum value and vice versa.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class BooleanToLineTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // True maps to Reference and false to BestFit; a null or non-bool value throws on the
            // cast.
            return (bool)value ? LineType.Reference : LineType.BestFit;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any LineType other than Reference converts back to false.
            return (LineType)value == LineType.Reference;
        }
    }
}
