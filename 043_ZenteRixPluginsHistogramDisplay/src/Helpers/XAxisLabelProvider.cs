/*
 * Turns x-axis positions, which are bin indices, into labels that show the parameter value at that
 * index, formatted by the parameter controller. Labels can be limited to every Nth index, and the
 * first and last can be hidden. ConfigureParameterController must run before any label is
 * formatted, because FormatLabel calls the stored controller. ConfigureBins sets the start and
 * step used to turn an index back into a value.
 */
using System;

using ZenteRix.Api.Data.Parameters;
using ZenteRix.Platform;

using SciChart.Charting.Visuals.Axes.LabelProviders;

namespace ZenteRix.Plugins.HistogramDisplay.Helpers {
    internal sealed class XAxisLabelProvider : LabelProviderBase {
        private IParameterController parameterController;
        private Int32 numberOfBins;
        private Double step;
        private Double min;
        private Boolean showFirstAndLastXAxisValues = true;
        private Int32 binsToLabelsRatio = 1;

        /// <summary>
        /// Cursor labels follow the same rules, so an index whose label is hidden also gets an
        /// empty cursor label.
        /// </summary>
        public override String FormatCursorLabel(IComparable dataValue) {
            return FormatLabel(dataValue);
        }

        public override String FormatLabel(IComparable dataValue) {
            if (!ShouldShowLabel((Double)dataValue)) {
                return String.Empty;
            }

            Double valueAtIndex = CalculateValueAtIndex(min, step, dataValue);
            String formattedText = parameterController.FormatValue(valueAtIndex);

            return formattedText;
        }

        /// <summary>
        /// This also overwrites min with the controller's display minimum, so calling it after
        /// ConfigureBins replaces the range start set there.
        /// </summary>
        public void ConfigureParameterController(IParameterController parameterController) {
            min = parameterController.DisplayMinimum;
            this.parameterController = parameterController;
        }

        public void ConfigureBins(int numberOfBins, double min, double max) {
            Guard.GreaterThanOrEqualTo(numberOfBins, 1, "numberOfBins", "Because we should always have a bin.");

            this.min = min;
            this.numberOfBins = numberOfBins;
            // Value width of one bin: a range of 0 to 100 over 20 bins gives a step of 5.
            step = (max - this.min) / this.numberOfBins;
        }

        public Boolean SetShowFirstAndLastXAxisValues {
            set { showFirstAndLastXAxisValues = value; }
        }

        public Int32 SetBinsToLabelsRatio {
            set { binsToLabelsRatio = value; }
        }

        /// <summary>
        /// Index 3 with min 0 and step 5 yields 15. The index must be a boxed double, or the cast
        /// throws.
        /// </summary>
        private static Double CalculateValueAtIndex(Double min, Double step, IComparable index) {
            return min + (step * (Double)index);
        }

        /// <summary>
        /// With a ratio of 2, only indices 0, 2, 4 and so on pass the first test. When the first
        /// and last values are hidden, indices 0 and numberOfBins fail the second test. A ratio of
        /// zero makes the remainder NaN and hides every label.
        /// </summary>
        private Boolean ShouldShowLabel(double index) {
            return (index % binsToLabelsRatio == 0) && (showFirstAndLastXAxisValues || index > 0 && index < numberOfBins);
        }
    }
}
