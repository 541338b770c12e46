using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ActiproSoftware.Windows;

namespace ZenteRix.Plugins.BarDisplay.Views
{
    [ValueConversion(typeof(double), typeof(Unit))]
    internal class LabelHeightToIntervalFontSizeConverter : OneWayValueConverterBase
    {
        /// <summary>
        /// The interval font is 55% of the label height; for example, 20 gives 11.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var result = (double)value;
            return (Unit)(0.55 * result);
        }
    }
}
