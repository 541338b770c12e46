/*
 * Two choices for the upper y-axis limit, each with a readable Description text.
 */
using System.ComponentModel;

namespace ZenteRix.Plugins.HistogramDisplay.Enums
{
    internal enum UpperYAxisLimit
    {
        [Description("Max Percent")]
        MaxPercent,
        [Description("Max Duration")]
        MaxDuration
    }
}
