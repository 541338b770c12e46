/*
 * Builds and updates bar labels inside a series' label list. Create adds a label for a position
 * and its values, while Update changes the entry at index in place, keeping its x position. Both
 * methods take the same format and color arguments, so labels can be refreshed without being
 * rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Windows.Media;

using ZenteRix.Plugins.HistogramDisplay.Enums;
using ZenteRix.Plugins.HistogramDisplay.ViewModels.Interfaces;

namespace ZenteRix.Plugins.HistogramDisplay.Services
{
    internal interface IHistogramLabelViewModelProcessor
    {
        void Create(IList<IHistogramLabelViewModel> labels,
            double x, 
            double y, 
            double yValue, 
            double yPercent,
            bool isGenericXAxis,
            bool showYAxisAsPercentage,
            LabelFormat labelFormat, 
            Color textColorInsideBin,
            Color textColorOutsideBin,
            Guid parentIdentifier);

        /// <summary>
        /// Takes no x, so a bar that only changes height keeps its x position.
        /// </summary>
        void Update(IList<IHistogramLabelViewModel> labels, int index, double y, double yValue, double yPercent, bool isGenericXAxis, bool showYAxisAsPercentage, LabelFormat labelFormat, Color textColorInsideBin, Color textColorOutsideBin);
    }
}
