// Stand-in for SciChart.Charting.Model.ChartSeries.BaseRenderableSeriesViewModel (SciChart WPF charts): base of the series view models: the series' data, look and axis, with change notification.
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.PointMarkers;

namespace SciChart.Charting.Model.ChartSeries
{
    public abstract class BaseRenderableSeriesViewModel : IRenderableSeriesViewModel
    {
        private IDataSeries dataSeries;
        private bool isVisible = true;
        private string styleKey;
        private Color stroke;
        private BasePointMarker pointMarker;
        private string yAxisId;
        private object tag;

        public event PropertyChangedEventHandler PropertyChanged;

        public IDataSeries DataSeries
        {
            get => dataSeries;
            set => Set(ref dataSeries, value);
        }

        public bool IsVisible
        {
            get => isVisible;
            set => Set(ref isVisible, value);
        }

        public string StyleKey
        {
            get => styleKey;
            set => Set(ref styleKey, value);
        }

        public Color Stroke
        {
            get => stroke;
            set => Set(ref stroke, value);
        }

        public BasePointMarker PointMarker
        {
            get => pointMarker;
            set => Set(ref pointMarker, value);
        }

        public string YAxisId
        {
            get => yAxisId;
            set => Set(ref yAxisId, value);
        }

        public object Tag
        {
            get => tag;
            set => Set(ref tag, value);
        }

        protected void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }

            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
