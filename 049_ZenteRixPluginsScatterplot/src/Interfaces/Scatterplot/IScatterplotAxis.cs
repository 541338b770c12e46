using System;
using System.Collections.Generic;
using ZenteRix.Api.Core;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Plugins.Scatterplot.Data;

namespace ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot
{
    /// <summary>
    /// A wrapper to position the axes for the Scatterplot.
    /// </summary>
    /// <remarks>
    /// The ultimate goal behind the axes is to draw something like this, depending on the orientation and the number of columns:
    ///  78%|-------------------------------------|
    ///    75%|-----------------------------------|
    ///       ||  |Z1  |Z2  |   |                 |
    /// 99%   || X|----|----|Xy |         |-      |
    /// 80%   || 1|    |    |1z |         | Y     |
    ///    60%|-----------------------------------|
    ///  59%|-------------------------------------|
    /// 
    /// Note that the x's are narrower than the z's.
    /// </remarks>
    public interface IScatterplotAxis
    {
        /// <summary>
        /// Gets and sets the bottom, if it needs to be different from the Maximum.
        /// </summary>
        float Bottom { get; set; }

        /// <summary>
        /// Gets the bounds, in cartesian coordinates, of the axis.
        /// </summary>
        RectangleF Bounds { get; }

        /// <summary>
        /// Gets the color of the axis graphics item.
        /// </summary>
        AtlasColor Color { get; set; }

        /// <summary>
        /// Gets and sets the number of columns this axis has in its centerpiece.
        /// </summary>
        int Columns { get; set; }

        /// <summary>
        /// Gets and sets the display index of the axis.
        /// </summary>
        int DisplayIndex { get; set; }

        /// <summary>
        /// A per-instance identifier for this axis.
        /// </summary>
        Guid InstanceIdentifier { get; }

        /// <summary>
        /// Get and set the label display set identifier.
        /// </summary>
        Guid[] LabelDisplaySetIdentifier { get; set; }

        /// <summary>
        /// Get and set the label text
        /// </summary>
        string[] LabelText { get; set; }

        /// <summary>
        /// Gets and sets the bounds of the label text.
        /// </summary>
        RectangleF[] LabelTextBounds { get; set; }

        /// <summary>
        /// Gets and sets the label text color
        /// </summary>
        AtlasColor[] LabelTextColor { get; set; }

        /// <summary>
        /// Gets and sets the label text position applicable to all label text for this axis.
        /// </summary>
        GraphicsPoint[] LabelTextPixelPosition { get; set; }

        /// <summary>
        /// Gets and sets the label text size applicable to all label text for this axis.
        /// </summary>
        GraphicsSize[] LabelTextPixelSize { get; set; }
        
        /// <summary>
        /// Gets the label rotation applicable to all label text for this axis.
        /// </summary>
        float[] LabelTextRotation {get; set;}

        /// <summary>
        /// Gets and sets the label size, in cartesian coordinates.
        /// </summary>
        /// <remarks>This is set by the axis.</remarks>
        PointF[] LabelTextSize { get; set; }

        /// <summary>
        /// Gets and sets the left, if it needs to be different from the Minumum.
        /// </summary>
        float Left { get; set; }

        /// <summary>
        /// Gets and sets the location this axis is required.
        /// </summary>
        AxisLocation Location { get; set; }

        /// <summary>
        /// Gets and sets the maximum (in dataset coordinates) this axis is required to accomodate.
        /// </summary>
        double Maximum { get; set; }

        /// <summary>
        /// Gets and sets the minimum (in dataset coordinates) this axis is required to accomodate.
        /// </summary>
        double Minimum { get; set; }

        /// <summary>
        /// Gets and sets the parameters this axis has definitions for.
        /// </summary>
        IList<IParameterController> Parameters { get; set; }

        /// <summary>
        /// Get and set the pixel bounds of the axis item.
        /// </summary>
        GraphicsRectangle PixelBounds { get; set; }

        /// <summary>
        /// Gets and sets the right, if it needs to be different from the Maximum.
        /// </summary>
        float Right { get; set; }

        /// <summary>
        /// Gets and sets the number of rows needed to display all this axis's labels, depending on orientation.
        /// </summary>
        int Rows { get; set; }

        /// <summary>
        /// The IDs of the scatterplots being displayed on this axis
        /// </summary>
        IList<Guid> ScatterplotDisplaySetIds { get; set; }

        /// <summary>
        /// Gets and sets the step (difference between ticks), in dataset coordinates.
        /// </summary>
        double Step { get; set; }

        /// <summary>
        /// Gets and sets the text color.
        /// </summary>
        AtlasColor TextColor { get; set; }

        /// <summary>
        /// Get the tick location relative to the origin of the axis
        /// </summary>
        GraphicsPoint[] TickLocation { get; set; }

        /// <summary>
        /// Gets and sets the offset needed to properly align ticks if they have different extents.
        /// </summary>
        /// <remarks>
        /// Either side of this axis may have an arbitrary number of tick text labels, and any such label has
        /// and extent. When rendering this axis, this value should be checked to determine any additional spacing needed to properly
        /// align the axis and the scatterplot
        /// </remarks>
        float[] TickOffset { get; set; }

        /// <summary>
        /// Gets and sets the tick text.
        /// </summary>
        /// <remarks>Either side of this axis may have an arbitrary number of tick text labels, and this is the required set. Also,
        /// the left vector corresponds to the leftmost side of the rendered axis.</remarks>
        string[] TickText { get; set; }

        /// <summary>
        /// Gets and sets the tick text measured size for the full extents of the tick.
        /// </summary>
        /// <remarks>This is the bounding box that the label will be rendered into. This could be empty if
        /// the tick wasn't "drawn", and in that case this is a tick label measured in isolation.</remarks>
        GraphicsSize[] TickTextExtents { get; set; }

        /// <summary>
        /// Gets and sets the top, if it needs to be different from the Maximum.
        /// </summary>
        float Top { get; set; }

        /// <summary>
        /// Gets and sets the units to display as a per-instance setting.
        /// </summary>
        /// <remarks>
        /// This is a per-instance setting instead of a per-column setting because sometimes the units was detected, at which point
        /// it should be inferred to be a "global" setting for the axis rather than for a particular column.
        /// </remarks>
        string Units { get; set; }

        /// <summary>
        /// Given a cartesian coordinate in this axis, provide the appropriate (formatted) value.
        /// </summary>
        bool CoordToFormattedValue(double coord, bool includeUnits, out string value);

        /// <summary>
        /// Given a cartesian coordinate in this axis, provide the appropriate (unformatted) value.
        /// </summary>
        bool CoordToValue(double coord, out double value);
        
        /// <summary>
        /// Given a point in graphics space, provide the appropriate (formatted) value for one of the axes.
        /// </summary>
        bool PointToFormattedValue(PointF point, bool includeUnits, out string value);

        /// <summary>
        /// Given a point in graphics space, provide the appropriate (unformatted) value for one of the axes.
        /// </summary>
        bool PointToValue(PointF point, out double value);
    }
}
