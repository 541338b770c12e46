using System;
using System.Globalization;
using System.Windows.Data;
using SciChart.Charting.ChartModifiers;
using ZenteRix.Plugins.SummaryDisplay.Enums;

namespace ZenteRix.Plugins.SummaryDisplay.View.Converters
{
    /// <summary>
    /// This converter is needed to transform the selected legend position to the correct legend placement value. 
    /// Positions without a matching placement are shown inside the chart.
    /// </summary>
    public sealed class LegendPositionToLegendPlacementConverter : IValueConverter
    {
        #region IValueConverter members

        /// <summary>
        /// The value must be a LegendPosition; any other type makes the cast throw.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((LegendPosition)value)
            {
                case LegendPosition.Left:
                    return LegendPlacement.Left;
                case LegendPosition.Right:
                    return LegendPlacement.Right;
                case LegendPosition.Top:
                    return LegendPlacement.Top;
                case LegendPosition.Bottom:
                    return LegendPlacement.Bottom;
                // Any position without a matching placement shows the legend inside the chart.
                default:
                    return LegendPlacement.Inside;
            }
        }

        /// <summary>
        /// The binding is one way only, so converting back always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
