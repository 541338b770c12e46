/*
 * One histogram series: a uniform data series plus its labels, an identifier and an index.
 */
using System;
using System.Collections.Generic;
using SciChart.Charting.Model.DataSeries;

namespace ZenteRix.Plugins.HistogramDisplay.ViewModels.Interfaces
{
    internal interface ISeriesViewModel
    {
        IUniformXyDataSeries<double> Data { get; }
        Guid Identifier { get; }
        int SeriesIndex { get; }
        IList<IHistogramLabelViewModel> Labels { get; }
    }
}
