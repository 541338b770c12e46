// Stand-in for SciChart.Charting.Visuals.Axes.LabelProviders.ILabelProvider (SciChart WPF charts): turns an axis value into its label text.
using System;

namespace SciChart.Charting.Visuals.Axes.LabelProviders
{
    public interface ILabelProvider
    {
        string FormatLabel(IComparable dataValue);

        string FormatCursorLabel(IComparable dataValue);
    }
}
