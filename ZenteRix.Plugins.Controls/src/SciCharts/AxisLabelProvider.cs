using System;
using System.Globalization;
using SciChart.Charting.Visuals.Axes.LabelProviders;

namespace ZenteRix.Plugins.Controls.SciCharts
{
    /// <summary>
    /// The value axes' labels: a number with at most three decimals, in the current culture.
    /// </summary>
    public sealed class AxisLabelProvider : LabelProviderBase
    {
        public override string FormatLabel(IComparable dataValue)
        {
            return Convert.ToDouble(dataValue, CultureInfo.InvariantCulture).ToString("0.###", CultureInfo.CurrentCulture);
        }
    }
}
