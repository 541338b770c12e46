/*
 * Creates one label view model per histogram bin by forwarding every argument, unchanged and in
 * the same order, to the HistogramLabelViewModel constructor.
 */
using System;
using System.Windows.Media;
using ZenteRix.Plugins.HistogramDisplay.Enums;
using ZenteRix.Plugins.HistogramDisplay.ViewModels;

namespace ZenteRix.Plugins.HistogramDisplay.Factories
{
    internal class HistogramLabelViewModelFactory : IHistogramLabelViewModelFactory
    {
        /// <summary>
        /// x1 and y1 place the label, yValue and yPercent supply the text values, and labelFormat
        /// decides which of them is shown. Of the two colors, one applies to text drawn inside the
        /// bar and the other to text drawn outside it. parentIdentifier ties the label to its
        /// owning series.
        /// </summary>
        public ViewModels.Interfaces.IHistogramLabelViewModel Create(double x1,
                                                          double y1,
                                                          IComparable yValue,
                                                          double yPercent,
                                                          bool isDistanceMode,
                                                          bool showYAxisAsPercentage,
                                                          LabelFormat labelFormat,
                                                          Color textColorInsideBin,
                                                          Color textColorOutsideBin,
                                                          Guid parentIdentifier)
        {
            return new HistogramLabelViewModel(x1, y1, yValue, yPercent, isDistanceMode, showYAxisAsPercentage, labelFormat, textColorInsideBin, textColorOutsideBin, parentIdentifier);
        }
    };
}
