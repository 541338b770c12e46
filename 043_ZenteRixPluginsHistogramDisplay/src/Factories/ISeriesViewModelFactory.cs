/*
 * Contract for creating the series view model for one histogram.
 */
using System;
using SciChart.Charting.Model.DataSeries;
using ZenteRix.Plugins.HistogramDisplay.Enums;
using ZenteRix.Plugins.HistogramDisplay.ViewModels;

namespace ZenteRix.Plugins.HistogramDisplay.Factories
{
    internal interface ISeriesViewModelFactory
    {
       /// <summary>
       /// bins is the number of bins the series will hold labels for.
       /// </summary>
       SeriesViewModel Create(Guid identifier, int seriesIndex, int bins);
    }
}
