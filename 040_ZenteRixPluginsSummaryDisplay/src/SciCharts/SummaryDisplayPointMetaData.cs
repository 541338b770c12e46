/*
 * Per-point metadata carrying critical, warning and selection flags plus an optional timestamp,
 * read by the point marker to choose highlight rings.
 */
namespace ZenteRix.Plugins.SummaryDisplay.SciCharts
{
    using System.ComponentModel;

    using SciChart.Charting.Model.DataSeries;

    public sealed class SummaryDisplayPointMetaData : IPointMetadata, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A NaN Timestamp means the point has none.
        /// </summary>
        public bool HasTimestamp => !double.IsNaN(Timestamp);

        public bool IsCritical { get; set; }

        public bool IsSelected { get; set; }

        public bool IsWarning { get; set; }

        public double Timestamp { get; set; }
    }
}
