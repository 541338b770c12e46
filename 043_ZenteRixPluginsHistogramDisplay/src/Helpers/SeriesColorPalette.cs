/*
 * Fills every point of a chart series with one colour through a single reused brush. The brush's
 * colour is copied from the Color property on each fill request, so a change to Color shows on the
 * next draw without building a new palette.
 */
using SciChart.Charting.Visuals.PaletteProviders;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Charting.Model.DataSeries;
using System.Windows.Media;

using ZenteRix.Api.Core;

namespace ZenteRix.Plugins.HistogramDisplay.Helpers {
    internal sealed class SeriesColorPalette : IFillPaletteProvider{
        private readonly SolidColorBrush colorBrush;

        public SeriesColorPalette(AtlasColor color) : this(color.ToMediaColor()) { }

        public SeriesColorPalette(Color color) {
            Color = color;
            colorBrush = new SolidColorBrush(Color);
        }

        public Color Color { get; set; }
        
        /// <summary>
        /// Series, index and metadata are ignored, and the same brush is returned for every point.
        /// </summary>
        public Brush OverrideFillBrush(IRenderableSeries rSeries, int index, IPointMetadata metadata) {
            colorBrush.Color = Color;
            return colorBrush;
        }

        public void OnBeginSeriesDraw(IRenderableSeries rSeries) {}
    }
}
