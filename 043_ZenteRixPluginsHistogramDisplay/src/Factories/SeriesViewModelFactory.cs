/*
 * Builds an empty series view model holding a SciChart uniform data series and a label list. The
 * data series starts over a fixed ten-element zeroed array, whatever bins is; bins only sets the
 * initial capacity of the label list.
 */
using System;
using System.Collections.Generic;
using SciChart.Charting.Model.DataSeries;
using ZenteRix.Plugins.HistogramDisplay.Enums;
using ZenteRix.Plugins.HistogramDisplay.ViewModels;

namespace ZenteRix.Plugins.HistogramDisplay.Factories
{
    internal class SeriesViewModelFactory : ISeriesViewModelFactory
    {
        public SeriesViewModel Create(Guid identifier, int seriesIndex, int bins)
        {
            var distribution = new UniformDataDistributionArgs<double>(false);
            var data = new UniformXyDataSeries<double>(new double[10], distribution);
            var labels = new List<ViewModels.Interfaces.IHistogramLabelViewModel>(bins);
            return new SeriesViewModel(identifier, seriesIndex, data, labels);
        }
    }
}
