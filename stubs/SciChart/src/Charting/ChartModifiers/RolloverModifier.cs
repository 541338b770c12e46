// Stand-in for SciChart.Charting.ChartModifiers.RolloverModifier (SciChart WPF charts): shows the series' values under the mouse.
using System.Windows;

namespace SciChart.Charting.ChartModifiers
{
    public class RolloverModifier : ChartModifierBase
    {
        public static readonly DependencyProperty ShowTooltipOnProperty = DependencyProperty.Register(nameof(ShowTooltipOn), typeof(ShowTooltipOptions), typeof(RolloverModifier));

        /// <summary>
        /// When the rollover tooltip shows.
        /// </summary>
        public ShowTooltipOptions ShowTooltipOn
        {
            get => (ShowTooltipOptions)GetValue(ShowTooltipOnProperty);
            set => SetValue(ShowTooltipOnProperty, value);
        }
    }
}
