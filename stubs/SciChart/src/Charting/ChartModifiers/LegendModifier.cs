// Stand-in for SciChart.Charting.ChartModifiers.LegendModifier (SciChart WPF charts): shows the series' legend.
using System.Windows;

namespace SciChart.Charting.ChartModifiers
{
    public class LegendModifier : ChartModifierBase
    {
        public static readonly DependencyProperty LegendPlacementProperty = DependencyProperty.Register(nameof(LegendPlacement), typeof(LegendPlacement), typeof(LegendModifier));

        /// <summary>
        /// Where the legend sits: inside the chart or beside one of its edges.
        /// </summary>
        public LegendPlacement LegendPlacement
        {
            get => (LegendPlacement)GetValue(LegendPlacementProperty);
            set => SetValue(LegendPlacementProperty, value);
        }
    }
}
