// Stand-in for SciChart.Charting.Model.ChartSeries.IRenderableSeriesViewModel (SciChart WPF charts): a series as a view model describes it (the surface makes the series from it).
using System.ComponentModel;
using SciChart.Charting.Model.DataSeries;

namespace SciChart.Charting.Model.ChartSeries
{
    public interface IRenderableSeriesViewModel : INotifyPropertyChanged
    {
        IDataSeries DataSeries { get; set; }

        bool IsVisible { get; set; }

        string StyleKey { get; set; }
    }
}
