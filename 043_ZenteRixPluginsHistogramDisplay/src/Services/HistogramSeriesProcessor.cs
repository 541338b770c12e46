/*
 * Turns one series' bins into the Y values of its chart data series and keeps the matching per-bin
 * labels in step. For each bin it picks absolute or aggregated figures by display mode, scales
 * them and writes them into a reused buffer. Unless labels are switched off, it also creates or
 * updates that bin's label through the label processor. The buffer then replaces the data series'
 * contents in one append.
 */
using System.Collections.Generic;
using System.Windows.Media;
using ZenteRix.Api.Core.System;
using ZenteRix.Plugins.HistogramDisplay.Enums;
using ZenteRix.Plugins.HistogramDisplay.Helpers;
using ZenteRix.Plugins.HistogramDisplay.Model;
using ZenteRix.Plugins.HistogramDisplay.ViewModels.Interfaces;

namespace ZenteRix.Plugins.HistogramDisplay.Services
{
    internal sealed class HistogramSeriesProcessor : DisposableBase, IHistogramSeriesProcessor
    {
        private const double LabelInitialOffset = 0.0;

        private readonly IHistogramLabelViewModelProcessor histogramLabelViewModelProcessor;

        /// <summary>
        /// Reused buffer of per-bin Y values; it is reallocated only when the bin count changes and
        /// is dropped on dispose.
        /// </summary>
        private double[] yAxisUpdate;

        public HistogramSeriesProcessor(IHistogramLabelViewModelProcessor histogramLabelViewModelProcessor)
        {
            this.histogramLabelViewModelProcessor = histogramLabelViewModelProcessor;
        }

        public void Process(ISeriesViewModel viewModel, IReadOnlyList<HistogramBin> bins, HistogramDisplayMode mode,
            LabelFormat labelFormat, bool inGenericXAxisMode, bool showYAxisAsPercentage, int seriesCount, Color textColorInsideBin, Color textColorOutsideBin, bool update, double yMax)
        {
            VerifyYAxisCache(bins.Count);

            // Each bin takes an equal share of a unit-wide axis, and each series is shifted by its
            // index times an even slice of that share: with 4 bins and 2 series, series 1 starts
            // at 0.25 / 2 = 0.125.
            var width = 1.0 / bins.Count;
            var seriesWidth = viewModel.SeriesIndex * (width / seriesCount);
            var x = LabelInitialOffset + seriesWidth;
            for (var binIndex = 0; binIndex < bins.Count; binIndex++)
            {
                double yAxisValue;
                double labelsValue;

                if (mode == HistogramDisplayMode.Spectral)
                {
                    yAxisValue = bins[binIndex].Absolute;
                    labelsValue = bins[binIndex].Percentage;
                }
                else
                {
                    yAxisValue = bins[binIndex].AggregatedAbsolute;
                    labelsValue = bins[binIndex].AggregatedPercentage;
                }

                if (!inGenericXAxisMode)
                {
                    // Outside generic X axis mode the absolute figures are divided by 1e9;
                    // percentages are left as they are.
                    yAxisValue /= 1e9;
                }

                // The same value feeds both the chart data and the label's Y position, so bars and
                // labels agree on which figure the axis shows.
                var yAxisUpdateForIndex = showYAxisAsPercentage ? labelsValue : yAxisValue;
                yAxisUpdate[binIndex] = yAxisUpdateForIndex;

                if (labelFormat != LabelFormat.None)
                {
                    var y = HistogramHelper.CalculateRelativeLabelYCoordinate(yAxisUpdateForIndex, yMax);

                    // The update path expects Labels to already hold a label at each bin index.
                    if (update)
                    {
                        histogramLabelViewModelProcessor.Update(viewModel.Labels, binIndex, y, yAxisUpdateForIndex, labelsValue,
                            inGenericXAxisMode, showYAxisAsPercentage, labelFormat, textColorInsideBin, textColorOutsideBin);
                    }
                    else
                    {
                        histogramLabelViewModelProcessor.Create(viewModel.Labels, x, y, yAxisUpdateForIndex, labelsValue,
                            inGenericXAxisMode, showYAxisAsPercentage, labelFormat, textColorInsideBin, textColorOutsideBin, viewModel.Identifier);

                        // X advances only on the create path, because updated labels keep the
                        // position they were given when they were created.
                        x += width;
                    }
                }
            }

            viewModel.Data.Clear(false);
            viewModel.Data.Append(yAxisUpdate);
        }

        protected override void OnDisposeManagedResources()
        {
            yAxisUpdate = null;
        }

        private void VerifyYAxisCache(int expectedBins)
        {
            if (yAxisUpdate == null || yAxisUpdate.Length != expectedBins)
            {
                yAxisUpdate = new double[expectedBins];
            }
        }

    }
}
