/*
 * Immutable holder for one chart series: its identifier, its index among the series (used to
 * offset its labels), the uniform XY data series of bin values, and the list of its bin labels.
 */
using System;
using System.Collections.Generic;
using ZenteRix.Plugins.HistogramDisplay.ViewModels.Interfaces;
using SciChart.Charting.Model.DataSeries;

namespace ZenteRix.Plugins.HistogramDisplay.ViewModels
{
    internal sealed class SeriesViewModel : ISeriesViewModel
    {
        public SeriesViewModel(Guid identifier, int seriesIndex, IUniformXyDataSeries<double> data, IList<IHistogramLabelViewModel> labels)
        {
            Identifier = identifier;
            SeriesIndex = seriesIndex;
            Data = data;
            Labels = labels;
        }

        public IUniformXyDataSeries<double> Data { get; }
        public Guid Identifier { get; }
        public int SeriesIndex { get; }
        public IList<IHistogramLabelViewModel> Labels { get; }
    }
}
