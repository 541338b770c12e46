/*
 * Option enums for boundary-line fit and type, cursor mode and draw style, with a Description
 * label on each member for display.
 */
using System.ComponentModel;

namespace ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot
{
    /// <summary>
    /// Tight comes first, so it is 0 and is the default value.
    /// </summary>
    public enum ScatterplotBoundaryLineFit
    {
        [Description("Tight")]
        Tight,
        [Description("Smooth")]
        Smooth
    }

    public enum ScatterplotBoundaryLineType
    {
        [Description("All")]
        All,
        [Description("X-Axis")]
        XAxis,
        [Description("Y-Axis")]
        YAxis
    }

    /// <summary>
    /// None is set to 0 so that it is the default, and the later members count up from it, so
    /// Crosshair is 1 and SmallCrosshair is 3.
    /// </summary>
    public enum ScatterplotCursorMode
    {
        [Description("None")]
        None = 0,
        [Description("Crosshair")]
        Crosshair,
        [Description("Dotted Crosshair")]
        DottedCrosshair,
        [Description("Small Crosshair")]
        SmallCrosshair
    }

    /// <summary>
    /// Values run by position from Line at 0 to LineAndCrossForwardOnly at 6, so inserting a member
    /// anywhere but the end renumbers every member after it.
    /// </summary>
    public enum ScatterplotDrawStyle
    {
        [Description("Line")]
        Line = 0,
        [Description("Small Point")]
        SmallPoint,
        [Description("Large Point")]
        LargePoint,
        [Description("Cross")]
        Cross,
        [Description("Line And Cross")]
        LineAndCross,
        [Description("Line Forward Only")]
        LineForwardOnly,
        [Description("Line And Cross Forward Only")]
        LineAndCrossForwardOnly
    }
}
