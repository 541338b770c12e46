using System;
using System.Globalization;
using SciChart.Charting.ChartModifiers;
using ZenteRix.Plugins.SummaryDisplay.Enums;

namespace ZenteRix.Plugins.SummaryDisplay.View.Converters
{
    /// <summary>
    /// This converter is needed to transform the selected show tooltip mode to the correct show tooltip option.
    /// Modes without a matching option map to Auto.
    /// </summary>
    public sealed class ShowToolTipModeToShowTooltipOptionConverter : OneWayValueConverterBase
    {
        /// <summary>
        /// The value must be a ShowTooltipMode; any other type makes the cast throw.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((ShowTooltipMode)value)
            {
                case ShowTooltipMode.Always:
                    return ShowTooltipOptions.Always;
                case ShowTooltipMode.Never:
                    return ShowTooltipOptions.Never;
                case ShowTooltipMode.MouseHover:
                    return ShowTooltipOptions.MouseHover;
                // Every other mode, including values added later, falls back to Auto.
                default:
                    return ShowTooltipOptions.Auto;
            }
        }
    }
}
