/*
 * Bindable view model for one bin's label on the chart: its position, the value the Y axis shows,
 * its text colours and its visibility. Update is the single place that rebuilds state and text,
 * and the constructor, UpdateLabel and Clear all go through it. It keeps the last bin value,
 * percentage and mode flags in fields. That lets a label be redrawn in a new format without the
 * caller supplying the numbers again.
 */
using System;
using System.Windows.Media;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Plugins.HistogramDisplay.Enums;
using ZenteRix.Plugins.HistogramDisplay.Helpers;
using ZenteRix.Plugins.HistogramDisplay.ViewModels.Interfaces;
using SciChart.Core.Extensions;

namespace ZenteRix.Plugins.HistogramDisplay.ViewModels
{
    internal class HistogramLabelViewModel : BindableBase, IHistogramLabelViewModel
    {
        /// <summary>
        /// Number of fixed-point digits for the value part of the text; percentages are printed
        /// unrounded.
        /// </summary>
        private const int DecimalPlaces = 2;

        private bool isDistanceMode;
        private bool showYAxisAsPercentage;

        private string labelText;
        private bool visible;
        private double x1;
        private double y1;
        private IComparable yValue;
        private double yPercent;
        private double binValue;
        private Color textColorInsideBin;
        private Color textColorOutsideBin;

        public HistogramLabelViewModel(double x1, double y1, IComparable yValue, double yPercent, bool isDistanceMode,
            bool showYAxisAsPercentage, LabelFormat labelFormat, Color textColorInsideBin, Color textColorOutsideBin, Guid parentIdentifier)
        {
            ParentIdentifier = parentIdentifier;
            X1 = x1;
            Y1 = y1;
            YValue = yValue;
            // Set through the field, so no change notification fires; the Update call below sets
            // the visibility that is actually used.
            visible = false;
            this.isDistanceMode = isDistanceMode;
            this.yPercent = yPercent;
            TextColorInsideBin = textColorInsideBin;
            TextColorOutsideBin = textColorOutsideBin;
            Update(y1.ToDouble(), yValue.ToDouble(), yPercent, isDistanceMode, showYAxisAsPercentage, labelFormat, textColorInsideBin, textColorOutsideBin);
        }

        public string LabelText
        {
            get => labelText;
            set => SetProperty(ref labelText, value);
        }

        public Guid ParentIdentifier { get; set; }

        public Color TextColorInsideBin
        {
            get => textColorInsideBin;
            set => SetProperty(ref textColorInsideBin, value);
        }

        public Color TextColorOutsideBin
        {
            get => textColorOutsideBin;
            set => SetProperty(ref textColorOutsideBin, value);
        }

        public bool Visible
        {
            get => visible;
            set => SetProperty(ref visible, value);
        }

        public IComparable YValue
        {
            get => yValue;
            set => SetProperty(ref yValue, value);
        }

        public double X1
        {
            get => x1;
            set => SetProperty(ref x1, value);
        }

        public double Y1
        {
            get => y1;
            set => SetProperty(ref y1, value);
        }

        public void Update(double y1, double yValue, double yPercent, bool isDistanceMode, bool showYAxisAsPercentage, 
            LabelFormat labelFormat, Color textColorInsideBin, Color textColorOutsideBin)
        {
            Y1 = y1;
            // YValue keeps whichever figure the Y axis currently shows; the bin value is kept apart
            // so UpdateLabel can rebuild the text later without the caller passing it again.
            YValue = showYAxisAsPercentage ? yPercent : yValue;
            binValue = yValue;
            this.yPercent = yPercent;
            this.isDistanceMode = isDistanceMode;
            this.showYAxisAsPercentage = showYAxisAsPercentage;
            TextColorInsideBin = textColorInsideBin;
            TextColorOutsideBin = textColorOutsideBin;

            // A value of exactly zero hides the label, so empty bins show no text; the values
            // stored above are still kept for a later redraw.
            if (labelFormat == LabelFormat.None || yValue == 0)
            {
                Visible = false;
                LabelText = string.Empty;
                return;
            }

            if (labelFormat == LabelFormat.All)
            {
                var suffix = HistogramHelper.CreateLabelSuffix(isDistanceMode);
                // For example, yPercent 25 and yValue 3.14159 give "25%, (3.14 suffix)"; the F2
                // part is formatted with the current culture.
                LabelText = $"{yPercent}%, ({yValue.ToString($"F{DecimalPlaces}")} {suffix})";
            }
            else if (labelFormat == LabelFormat.Value)
            {
                var suffix = HistogramHelper.CreateLabelSuffix(isDistanceMode);
                LabelText = $"{yValue.ToString($"F{DecimalPlaces}")} {suffix}";
            }
            else if (labelFormat == LabelFormat.Percentage)
            {
                LabelText = $"{yPercent}%";
            }

            Visible = true;
        }

        public void UpdateLabel(LabelFormat labelFormat)
        {
            // Reuses the stored Y1, bin value, percentage, mode flags and colours, so only the
            // format changes.
            Update(Y1, binValue, yPercent, isDistanceMode, showYAxisAsPercentage, labelFormat, TextColorInsideBin, TextColorOutsideBin);
        }

        public void UpdateLabel()
        {
            // An empty property name tells bindings that every property may have changed, so all
            // of them are re-read without any value changing.
            OnPropertyChanged(string.Empty);
        }

        public void Clear()
        {
            // Hides the label and empties its text while keeping the stored numbers.
            UpdateLabel(LabelFormat.None);
        }
    }
}
