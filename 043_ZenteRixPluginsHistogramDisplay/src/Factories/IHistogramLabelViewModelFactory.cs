/*
 * Contract for building a single histogram bar label from its position, its value and percentage,
 * its format and colors, and the identifier of its parent series.
 */
using System;
using System.Windows.Media;

using ZenteRix.Plugins.HistogramDisplay.Enums;
using ZenteRix.Plugins.HistogramDisplay.ViewModels;

namespace ZenteRix.Plugins.HistogramDisplay.Factories
{
    internal interface IHistogramLabelViewModelFactory
    {
        ViewModels.Interfaces.IHistogramLabelViewModel Create(double x1,
                                                   double y1,
                                                   IComparable yValue, 
                                                   double yPercent,
                                                   bool isDistanceMode,
                                                   bool showYAxisAsPercentage,
                                                   LabelFormat labelFormat,
                                                   Color textColorInsideBin, 
                                                   Color textColorOutsideBin,
                                                   Guid parentIdentifier);
    }
}
