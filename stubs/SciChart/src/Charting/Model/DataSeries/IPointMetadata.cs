// Stand-in for SciChart.Charting.Model.DataSeries.IPointMetadata (SciChart WPF charts): data kept beside a point of a series.
namespace SciChart.Charting.Model.DataSeries
{
    public interface IPointMetadata
    {
        bool IsSelected { get; set; }
    }
}
