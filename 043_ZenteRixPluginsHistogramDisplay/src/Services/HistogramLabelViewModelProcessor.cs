/*
 * Adds or refreshes bin label view models in a caller-owned list. Create appends a new label made
 * by the injected factory. Update changes the label already at the given index in place, so the
 * list must already hold an entry at that index.
 */
using System;
using System.Collections.Generic;
using ZenteRix.Plugins.HistogramDisplay.Enums;
using ZenteRix.Plugins.HistogramDisplay.Factories;
using ZenteRix.Plugins.HistogramDisplay.ViewModels.Interfaces;

namespace ZenteRix.Plugins.HistogramDisplay.Services
{
    internal class HistogramLabelViewModelProcessor : IHistogramLabelViewModelProcessor
    {
        private readonly IHistogramLabelViewModelFactory histogramLabelViewModelFactory;

        public HistogramLabelViewModelProcessor(IHistogramLabelViewModelFactory histogramLabelViewModelFactory)
        {
            this.histogramLabelViewModelFactory = histogramLabelViewModelFactory;
        }

        public void Create(IList<IHistogramLabelViewModel> labels, double x, double y, double yValue, double yPercent, bool isGenericXAxis,
            bool showYAxisAsPercentage, LabelFormat labelFormat, System.Windows.Media.Color textColorInsideBin, System.Windows.Media.Color textColorOutsideBin, Guid parentIdentifier)
        {
            // Every argument is passed through unchanged to the factory, and the new label always
            // goes at the end of the list.
            labels.Add(histogramLabelViewModelFactory.Create(x, y, yValue, yPercent, isGenericXAxis, showYAxisAsPercentage, labelFormat, textColorInsideBin, textColorOutsideBin, parentIdentifier));
        }

        public void Update(IList<IHistogramLabelViewModel> labels, int index, double y, double yValue, double yPercent, bool isGenericXAxis,
            bool showYAxisAsPercentage, LabelFormat labelFormat, System.Windows.Media.Color textColorInsideBin, System.Windows.Media.Color textColorOutsideBin)
        {
            labels[index].Update(y, yValue, yPercent, isGenericXAxis, showYAxisAsPercentage, labelFormat, textColorInsideBin, textColorOutsideBin);
        }
    }
}
