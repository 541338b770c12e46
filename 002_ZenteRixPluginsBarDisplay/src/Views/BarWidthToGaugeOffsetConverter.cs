using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ActiproSoftware.Windows;

namespace ZenteRix.Plugins.BarDisplay.Views
{
    [ValueConversion(typeof(double), typeof(Unit))]
    internal class BarWidthToGaugeOffsetConverter : OneWayValueConverterBase
    {
        /// <summary>
        /// Steps the offset down by width band, each lower bound inclusive: 100 or more gives 25,
        /// 80 to 99 gives 22, down to 10 below 20.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var barWidth = (double)value;
            Unit result = 25;
            if (barWidth < 100 && barWidth >= 80)
            {
                result = 22;
            }
            else if (barWidth < 80 && barWidth >= 60)
            {
                result = 18;
            }
            else if (barWidth < 60 && barWidth >= 40)
            {
                result = 16;
            }
            else if (barWidth < 40 && barWidth >= 20)
            {
                result = 13;
            }
            else if (barWidth < 20)
            {
                result = 10;
            }
            return result;
        }
    }
}
