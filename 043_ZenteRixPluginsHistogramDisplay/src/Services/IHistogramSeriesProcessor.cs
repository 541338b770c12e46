/*
 * Turns a histogram's bins into the data and labels of a series view model. The mode, label
 * format, axis flags, series count, colors and yMax control how values and labels are produced.
 * The update flag tells it whether to change existing labels or create new ones. It is
 * IDisposable, so whoever creates it must dispose of it.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Windows.Media;

using ZenteRix.Plugins.HistogramDisplay.Enums;
using ZenteRix.Plugins.HistogramDisplay.Model;
using ZenteRix.Plugins.HistogramDisplay.ViewModels.Interfaces;

namespace ZenteRix.Plugins.HistogramDisplay.Services
{
    internal interface IHistogramSeriesProcessor : IDisposable
    {
        void Process(ISeriesViewModel viewModel, IReadOnlyList<HistogramBin> bins, 
                     HistogramDisplayMode mode, 
                     LabelFormat labelFormat, 
                     bool inGenericXAxisMode, 
                     bool showYAxisAsPercentage,
                     int seriesCount,
                     Color textColorInsideBin,
                     Color textColorOutsideBin,
                     bool update,
                     double yMax);
    }
}
