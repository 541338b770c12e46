/*
 * Shows a movable reference line with two end handles and a centre handle over the scatterplot.
 * Handle positions are stored in data coordinates. OnReset turns the fixed pixel handle radius
 * into a data-space size, and OnUpdate converts the line and the handle boxes to pixels for
 * drawing. A session runs Open to place the handles, then HasActiveHandle on pointer down to pick
 * a handle, then UpdateActiveHandle while dragging, and Close at the end. GetRelativePoints reads
 * the pixel rectangles, so it only gives current values after an update pass.
 */
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Extensions;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.Scatterplot.Data;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;

namespace ZenteRix.Plugins.Scatterplot.Graphics;

/// <summary>
/// Draws a line with three handles on it that can be used to draw a line anywhere on the scatterplot
/// </summary>
internal sealed class ReferenceLinePlacer : ScatterplotGraphicsItemBase, IReferenceLinePlacer
{
    /// <summary>
    /// Pixel radius of each handle. OnReset turns it into the data-space half-size used both to
    /// draw the handles and to hit-test them.
    /// </summary>
    private const int HandleRadius = 4;

    /// <summary>
    /// None marks that no handle was hit, so drag updates have nothing to move.
    /// </summary>
    private enum ActiveHandle
    {
        End1,
        End2,
        Centre,
        None
    }

    private readonly IDisplayBorder border;
    private ActiveHandle activeHandle;
    /// <summary>
    /// Kept at the midpoint of the two ends by SetCentralHandle after every move.
    /// </summary>
    private PointF centralHandle;
    private PointF endHandle1;
    private PointF endHandle2;
    /// <summary>
    /// Half-width and half-height of a handle in data units, so a handle spans twice this on each
    /// axis.
    /// </summary>
    private PointF handleSize;
    /// <summary>
    /// Pixel boxes in the order end 1, centre, end 2, rebuilt by each OnUpdate.
    /// </summary>
    private readonly GraphicsRectangle[] handleRectangles = new GraphicsRectangle[3];
    private GraphicsLine referenceLine;

    #region Constructors
    /// <summary>
    /// Bare constructor, needed for DI
    /// </summary>
    public ReferenceLinePlacer(ILogger logger, IScatterplotScene scene)
        : base(logger, scene)
    {
    }

    /// <summary>
    /// Constructor, used for normal construction.
    /// </summary>
    public ReferenceLinePlacer(ILogger logger, IScatterplotScene scene, IDisplayBorder border)
        : base(logger, scene)
    {
        this.border = border;
        // The colour is set once from the scene background's contrast shade. Later background
        // changes leave it as it is unless Color is set again.
        Color = scene.Background.Color.GetContrastShade();
    }
    #endregion

    #region IReferenceLinePlacer implementation
    public AtlasColor Color { get; set; }

    public bool IsActive { get; private set; }

    public void Close()
    {
        IsActive = false;
        RefreshGraphics();
    }

    /// <summary>
    /// Get the two ends of the line, as proportions of the width and height of the border
    /// </summary>
    public double[] GetRelativePoints()
    {
        var graphicsHandleRectangles = new double[4];
        var borderWidth = border.ActualWidth;
        var borderHeight = border.ActualHeight;
        var borderLeft = border.ActualLeft;
        var borderTop = border.ActualTop;

        GraphicsRectangle handle1;
        GraphicsRectangle handle2;
        // Only the two end boxes (indices 0 and 2) are used. The centre handle is left out.
        if (handleRectangles[0].Y < handleRectangles[2].Y)
        {
            handle1 = handleRectangles[0];
            handle2 = handleRectangles[2];
        }
        else
        {
            handle1 = handleRectangles[2];
            handle2 = handleRectangles[0];
        }
        // Each end's position is the centre of its pixel box.
        var xHandle1 = handle1.Left + ((handle1.Right - handle1.Left) / 2);
        var xHandle2 = handle2.Left + ((handle2.Right - handle2.Left) / 2);
        var yHandle1 = handle1.Bottom + ((handle1.Top - handle1.Bottom) / 2);
        var yHandle2 = handle2.Bottom + ((handle2.Top - handle2.Bottom) / 2);

        graphicsHandleRectangles[0] = (double)(xHandle1 - borderLeft) / borderWidth;
        // Flips y so that the border's bottom maps to 0. With top 50, height 100 and a handle at y
        // 75: (100 - 25) / 100 = 0.75. With left 100, width 200 and x 150: (150 - 100) / 200 =
        // 0.25.
        graphicsHandleRectangles[1] = (((double)borderHeight) - (yHandle1 - borderTop)) / borderHeight;
        graphicsHandleRectangles[2] = (double)(xHandle2 - borderLeft) / borderWidth;
        graphicsHandleRectangles[3] = (((double)borderHeight) - (yHandle2 - borderTop)) / borderHeight;

        return graphicsHandleRectangles;
    }

    /// <summary>
    /// Hit-tests in data units against a box of ±handleSize, not the drawn ellipse. When handles
    /// overlap, the test order sets the winner: end 1, then centre, then end 2.
    /// </summary>
    public bool HasActiveHandle(PointF dataPosition)
    {
        if (IsHandleActive(dataPosition, endHandle1))
        {
            activeHandle = ActiveHandle.End1;
        }
        else if (IsHandleActive(dataPosition, centralHandle))
        {
            activeHandle = ActiveHandle.Centre;
        }
        else if (IsHandleActive(dataPosition, endHandle2))
        {
            activeHandle = ActiveHandle.End2;
        }
        else
        {
            // A miss clears any earlier choice, so a following UpdateActiveHandle only logs an
            // error.
            activeHandle = ActiveHandle.None;
            return false;
        }

        return true;
    }

    public void Open()
    {
        var borderTop = border.Top;
        var borderBottom = border.Bottom;

        var borderHeight = borderBottom - borderTop;

        var borderLeft = border.Left;
        var borderRight = border.Right;

        var borderWidth = borderRight - borderLeft;

        // With border Left 0, Right 100, Top 0, Bottom 100, this gives centre (50, 50), end 1 (25,
        // 75) and end 2 (75, 25). The centre is the exact midpoint of the ends from the start. The
        // handles are later passed through DataToPixel, so these border values are used as data
        // coordinates.
        centralHandle = new PointF(borderLeft + (borderWidth / 2), borderTop + (borderHeight / 2));
        endHandle1 = new PointF(borderLeft + (borderWidth * 0.25f), borderBottom - (borderHeight * 0.25f));
        endHandle2 = new PointF(borderRight - (borderWidth * 0.25f), borderTop + (borderHeight * 0.25f));
        IsActive = true;
        RefreshGraphics();
    }

    public void UpdateActiveHandle(PointF dataPosition)
    {
        // Dragging an end moves only that end and then re-centres the middle handle.
        if (activeHandle == ActiveHandle.End1)
        {
            endHandle1 = dataPosition;
            SetCentralHandle();
        }
        else if (activeHandle == ActiveHandle.End2)
        {
            endHandle2 = dataPosition;
            SetCentralHandle();
        }
        else if (activeHandle == ActiveHandle.Centre)
        {
            // Dragging the centre shifts both ends by the pointer's offset from the current
            // centre. From centre (50, 50) to pointer (60, 45), the change (10, -5) moves the ends
            // (25, 75) and (75, 25) to (35, 70) and (85, 20), and the new midpoint (60, 45) lands
            // on the pointer.
            var xChange = dataPosition.X - centralHandle.X;
            var yChange = dataPosition.Y - centralHandle.Y;

            endHandle1 = MoveHandle(endHandle1, xChange, yChange);
            endHandle2 = MoveHandle(endHandle2, xChange, yChange);
            SetCentralHandle();
        }
        else
        {
            Logger.Error("Trying to update ReferenceLinePlacer with no active handle");
        }

        // Graphics are refreshed even when no handle was active.
        RefreshGraphics();
    }
    #endregion

    #region ScatterplotGraphicsItemBase overrides
    protected override void OnDrawGraphics(IGraphics graphics)
    {
        // Nothing is drawn after Close, or before the first Open.
        if (!IsActive)
        {
            return;
        }

        // The line is drawn first, so the handles paint on top of it.
        GraphicsExtensions.Draw(graphics, Color, referenceLine);
        foreach (var rectangle in handleRectangles)
        {
            graphics.FillEllipse(rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Bottom, Color);
        }
    }

    protected override void OnReset(IGraphicsConversions conversions)
    {
        // Converting the pixel radius into data units on each reset keeps the handles the same
        // on-screen size at any zoom level or DPI.
        handleSize = conversions.PixelToDataSizeAdjustedForDpi(HandleRadius, HandleRadius);
    }

    protected override RenderType OnUpdate(IGraphics graphics, IGraphicsConversions conversions)
    {
        // Line ends and handle boxes are recomputed on every update, so any move of the
        // data-to-pixel mapping is picked up.
        referenceLine = new GraphicsLine(
            conversions.DataToPixelX(endHandle1.X),
            conversions.DataToPixelY(endHandle1.Y),
            conversions.DataToPixelX(endHandle2.X),
            conversions.DataToPixelY(endHandle2.Y)
        );

        handleRectangles[0] = new GraphicsRectangle(
            conversions.DataToPixelX(endHandle1.X - handleSize.X),
            conversions.DataToPixelY(endHandle1.Y - handleSize.Y),
            conversions.DataToPixelX(endHandle1.X + handleSize.X),
            conversions.DataToPixelY(endHandle1.Y + handleSize.Y)
        );
        
        handleRectangles[1] = new GraphicsRectangle(
            conversions.DataToPixelX(centralHandle.X - handleSize.X),
            conversions.DataToPixelY(centralHandle.Y - handleSize.Y),
            conversions.DataToPixelX(centralHandle.X + handleSize.X),
            conversions.DataToPixelY(centralHandle.Y + handleSize.Y)
        );
        
        handleRectangles[2] = new GraphicsRectangle(
            conversions.DataToPixelX(endHandle2.X - handleSize.X),
            conversions.DataToPixelY(endHandle2.Y - handleSize.Y),
            conversions.DataToPixelX(endHandle2.X + handleSize.X),
            conversions.DataToPixelY(endHandle2.Y + handleSize.Y)
        );

        // OnDemand is returned on each pass, never another render type.
        return RenderType.OnDemand;
    }
    #endregion

    #region Private helper functions
    /// <summary>
    /// Both axes must be within handleSize, so the hit area is a box around the handle.
    /// </summary>
    private bool IsHandleActive(PointF dataPosition, PointF handlePoint)
        => (Math.Abs(dataPosition.X - handlePoint.X) <= handleSize.X) && (Math.Abs(dataPosition.Y - handlePoint.Y) <= handleSize.Y);

    private PointF MoveHandle(PointF originalPoint, float xChange, float yChange) => new PointF(originalPoint.X + xChange, originalPoint.Y + yChange);

    /// <summary>
    /// Recomputing the midpoint after each end move keeps the centre handle on the line.
    /// </summary>
    private void SetCentralHandle()
    {
        var centralHandlePointX = (endHandle1.X + endHandle2.X) / 2;
        var centralHandlePointY = (endHandle1.Y + endHandle2.Y) / 2;
        centralHandle = new PointF(centralHandlePointX, centralHandlePointY);
    }
    #endregion
}
