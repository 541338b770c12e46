using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ZenteRix.Plugins.BarDisplay.Views
{
    [ValueConversion(typeof(double), typeof(double))]
    internal class TextBlockHeightToFontSizeConverter : OneWayValueConverterBase
    {
        /// <summary>
        /// The font size is 55% of the text block height, so a height of 20 gives a size of 11.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var result = (double)value;
            return 0.55 * result;
        }
    }
}
