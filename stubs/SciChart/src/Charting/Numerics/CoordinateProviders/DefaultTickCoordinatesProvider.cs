// Stand-in for SciChart.Charting.Numerics.CoordinateProviders.DefaultTickCoordinatesProvider (SciChart WPF charts): places each tick at the pixel its value maps to on the parent axis.
using System.Collections.Generic;
using System.Linq;
using SciChart.Charting.Visuals.Axes;

namespace SciChart.Charting.Numerics.CoordinateProviders
{
    public class DefaultTickCoordinatesProvider
    {
        /// <summary>
        /// The axis whose ticks are placed; the axis sets itself here when it takes the provider.
        /// </summary>
        public IAxis ParentAxis { get; set; }

        public virtual TickCoordinates GetTickCoordinates(IList<double> minorTicks, IList<double> majorTicks)
        {
            var calculator = ParentAxis.GetCurrentCoordinateCalculator();
            return new TickCoordinates(
                minorTicks.ToArray(),
                majorTicks.ToArray(),
                minorTicks.Select(t => (float)calculator.GetCoordinate(t)).ToArray(),
                majorTicks.Select(t => (float)calculator.GetCoordinate(t)).ToArray());
        }
    }
}
