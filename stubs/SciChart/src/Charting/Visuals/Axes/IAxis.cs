// Stand-in for SciChart.Charting.Visuals.Axes.IAxis (SciChart WPF charts): an axis of a chart surface.
using System.Windows;
using SciChart.Charting.Numerics.CoordinateCalculators;

namespace SciChart.Charting.Visuals.Axes
{
    public interface IAxis : IAxisCore
    {
        string Id { get; set; }

        Visibility Visibility { get; set; }

        /// <summary>
        /// The axis's length in pixels: its height when it stands on the left or right, else its width.
        /// </summary>
        double GetAxisSize();

        /// <summary>
        /// Maps values of the visible range onto the axis's pixels as it is now sized.
        /// </summary>
        ICoordinateCalculator<double> GetCurrentCoordinateCalculator();
    }
}
