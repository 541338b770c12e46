using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ActiproSoftware.Windows;

namespace ZenteRix.Plugins.BarDisplay.Views
{
    [ValueConversion(typeof(double), typeof(Unit))]
    internal class BarWidthToGaugeAscentConverter : OneWayValueConverterBase
    {
        /// <summary>
        /// Bars 100 wide or more get an ascent of 30, and narrower bars get 30% of the width,
        /// truncated; for example, 85 gives 25.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var barWidth = (double)value;
            Unit result = 30;
            if (barWidth < 100)
            {
                result = (int)(barWidth * .3);
            }
            return result;
        }
    }
}
