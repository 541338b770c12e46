/*
 * Grid options numbered by position, so Fine and None are the defaults. Custom sits beside the
 * CustomGridSize integer that the grid and view-model interfaces expose.
 */
using System.ComponentModel;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Grid
{
    public enum GridSize
    {
        [Description("Fine")]
        Fine,
        [Description("Normal")]
        Normal,
        [Description("Coarse")]
        Coarse,
        [Description("Custom")]
        Custom
    }

    public enum GridLines
    {
        [Description("None")]
        None,
        [Description("Vertical Lines")]
        Vertical,
        [Description("Horizontal Lines")]
        Horizontal,
        [Description("All")]
        All
    }
}
