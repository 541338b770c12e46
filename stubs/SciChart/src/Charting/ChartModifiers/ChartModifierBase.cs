// Stand-in for SciChart.Charting.ChartModifiers.ChartModifierBase (SciChart WPF charts): base of the chart modifiers (interaction added to a surface).
using System.Windows;
using SciChart.Charting.Visuals;

namespace SciChart.Charting.ChartModifiers
{
    public abstract class ChartModifierBase : FrameworkElement
    {
        /// <summary>
        /// The surface the modifier is attached to; null until it is.
        /// </summary>
        public ISciChartSurface ParentSurface { get; private set; }

        /// <summary>
        /// Run once the modifier is attached to its surface.
        /// </summary>
        public virtual void OnAttached()
        {
        }

        internal void AttachTo(ISciChartSurface surface)
        {
            ParentSurface = surface;
            OnAttached();
        }
    }
}
