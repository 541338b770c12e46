/*
 * Contract for one text label on a histogram bar: its position, its value, its text and which
 * color it uses inside or outside the bar. Update recomputes it from new values, while UpdateLabel
 * only rebuilds the text.
 */
using System;
using System.Windows.Media;
using ZenteRix.Plugins.HistogramDisplay.Enums;
using ZenteRix.Plugins.HistogramDisplay.Model;

namespace ZenteRix.Plugins.HistogramDisplay.ViewModels.Interfaces
{
    internal interface IHistogramLabelViewModel
    {
        string LabelText { get; set; }
        Guid ParentIdentifier { get; set; }
        Color TextColorInsideBin { get; set; }
        Color TextColorOutsideBin { get; set; }
        bool Visible { get; set; }
        double X1 { get; set; }
        double Y1 { get; set; }
        IComparable YValue { get; set; }

        void Clear();
        void Update(double y1, double yValue, double yPercent, bool isDistanceMode, bool showYAxisAsPercentage, LabelFormat labelFormat, Color textColorInsideBin, Color textColorOutsideBin);
        /// <summary>
        /// The overload without an argument rebuilds the text with the format the label already
        /// holds.
        /// </summary>
        void UpdateLabel(LabelFormat labelFormat);
        void UpdateLabel();
    }
}
