// Stand-in for SciChart.Charting.Visuals.Axes.LabelProviders.LabelProviderBase (SciChart WPF charts): base of the label providers: a value's text in the current culture.
using System;
using System.Globalization;

namespace SciChart.Charting.Visuals.Axes.LabelProviders
{
    public abstract class LabelProviderBase : ILabelProvider
    {
        public virtual string FormatLabel(IComparable dataValue)
        {
            return Convert.ToString(dataValue, CultureInfo.CurrentCulture);
        }

        public virtual string FormatCursorLabel(IComparable dataValue)
        {
            return FormatLabel(dataValue);
        }
    }
}
