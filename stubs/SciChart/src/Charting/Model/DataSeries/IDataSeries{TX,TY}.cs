// Stand-in for SciChart.Charting.Model.DataSeries.IDataSeries (SciChart WPF charts): an x-y data series.
namespace SciChart.Charting.Model.DataSeries
{
    public interface IDataSeries<TX, TY> : IDataSeries
    {
    }
}
