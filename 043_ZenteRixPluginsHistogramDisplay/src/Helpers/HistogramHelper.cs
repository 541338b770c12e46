/*
 * Static helpers for the histogram display. They pick localized suffix and unit texts for distance
 * or time mode, find a rounded-up top value for the Y axis from the bins, and turn a value into a
 * fraction measured down from the top of that axis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Presentation;
using ZenteRix.Plugins.HistogramDisplay.Enums;
using ZenteRix.Plugins.HistogramDisplay.Model;
using ZenteRix.Plugins.HistogramDisplay.Properties;

using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Axes;

namespace ZenteRix.Plugins.HistogramDisplay.Helpers {
    internal static class HistogramHelper {
        public static String CreateLabelSuffix(Boolean isDistanceMode) {
            return (isDistanceMode ? Resources.DistanceSuffix : Resources.TimeSuffix);
        }

        public static String CreateAxisTitle(Boolean isDistanceMode) {
            return (isDistanceMode ? Resources.DistanceUnit : Resources.TimeUnit);
        }

        /// <summary>
        /// Spectral mode scales to the tallest single bin, and every other mode scales to the last
        /// bin's running total. Outside generic x-axis mode, absolute values are divided by 1e9
        /// before rounding up, so 2.4e9 becomes 3. An empty bin list makes both Max and the
        /// last-index lookup throw.
        /// </summary>
        public static double CalculateYMax(IReadOnlyList<HistogramBin> bins, HistogramDisplayMode mode, Boolean inGenericXAxisMode, Boolean showYAxisAsPercentage) {
            var ceilingValue = 0.0;
            if (mode == HistogramDisplayMode.Spectral) {
                if (showYAxisAsPercentage) {
                    ceilingValue = (Int64) Math.Ceiling(bins.Max(b => b.Percentage));
                } else if (inGenericXAxisMode) {
                    ceilingValue = (Int64)Math.Ceiling(bins.Max(b => b.Absolute));
                } else {
                    ceilingValue = (Int64)Math.Ceiling(bins.Max(b => b.Absolute) / 1000000000.0);
                }
            } else {
                if (showYAxisAsPercentage) {
                    ceilingValue = (Int64) Math.Ceiling(bins[bins.Count - 1].AggregatedPercentage);
                } else if (inGenericXAxisMode) {
                    ceilingValue = (Int64)Math.Ceiling(bins[bins.Count - 1].AggregatedAbsolute);
                } else {
                    ceilingValue = (Int64)Math.Ceiling(bins[bins.Count - 1].AggregatedAbsolute / 1000000000.0);
                }
            }
            return ceilingValue;
        }

        /// <summary>
        /// Works out 1 - value/yMax: value 25 with yMax 100 gives 0.75. A yMax of zero gives
        /// infinity or NaN.
        /// </summary>
        public static double CalculateRelativeLabelYCoordinate(double value, double yMax) {
            Double relativeDataPoint = value / yMax * 100;
            return (100 - relativeDataPoint) / 100;
        }
    }
}
