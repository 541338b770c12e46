// Stand-in for SciChart.Charting.Numerics.CoordinateCalculators.ICoordinateCalculator (SciChart WPF charts): turns a data value into a pixel coordinate along an axis.
namespace SciChart.Charting.Numerics.CoordinateCalculators
{
    public interface ICoordinateCalculator<T>
    {
        double GetCoordinate(double dataValue);
    }
}
