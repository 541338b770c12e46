/*
 * Lays out, draws and hit-tests the value axes of a scatterplot view: one bottom axis per distinct
 * x range and one left axis per distinct y range. OnUpdate derives tick and indicator sizes from
 * the scene font. RebuildAxis then groups the scatterplots' x and y parameter controllers onto
 * shared axes whose zoomed minimum, maximum and units are equal. GenerateAxes stacks those axes
 * outward and computes tick steps, tick text, parameter labels, selection boxes and grid
 * positions. The finished list replaces AxisCollection under axisCollectionLock, which every
 * reader of it also takes, and RefreshBorderForAxes then resizes this item's border margins to
 * fit. Zoom, border, cursor, mouse and display-set events feed back into this cycle through
 * RefreshGraphics or by rewriting label text in place.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Extensions;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Extensions;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.Scatterplot.Data;
using ZenteRix.Plugins.Scatterplot.Graphics;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Axis
{
    /// <summary>
    /// Axes appear in AxisCollection only after a rebuild that found at least one usable
    /// scatterplot. Drawing, hit tests and cursor label updates read the collection under
    /// axisCollectionLock. Layout fields such as tickSize and paddingSize are written in OnUpdate
    /// and OnReset without that lock.
    /// </summary>
    public class ScatterplotAxisRenderer : ScatterplotGraphicsItemBase, IScatterplotAxisRenderer
    {
        #region Instance Variables

        /// <summary>
        /// Guards AxisCollection. Drawing, hit testing and cursor label updates enumerate it under
        /// this lock, and RebuildAxis swaps in a new list under it rather than editing the old one
        /// in place.
        /// </summary>
        private readonly object axisCollectionLock;

        /// <summary>
        /// Checked and entered by RefreshBorderForAxes, so a nested call made while the margins are
        /// being resized returns at once instead of resizing again.
        /// </summary>
        private readonly EntryBlocker borderRefreshForAxesBlocker = new EntryBlocker();

        private readonly IDisplayBorder border;

        private readonly IScatterplotCursor cursor;

        private readonly IScatterplotDisplayModel displayModel;

        private readonly IScatterplotGrid grid;

        /// <summary>
        /// Holds one box per placed parameter label. It is cleared at the start of GenerateAxes and
        /// refilled in GenerateAxisValueLabelsPosition, and OnMouseUp takes the first box that
        /// contains the point.
        /// </summary>
        private readonly IList<ISelectionBox> selectionBoxes;

        private readonly IZoomController zoomController;

        /// <summary>
        /// Data-space equivalent of 100 pixels, set in OnReset; used along the axis when widening
        /// label hit rectangles.
        /// </summary>
        private PointF inflateLargeSize;

        /// <summary>
        /// Data-space equivalent of 4 pixels, set in OnReset; used across the axis when widening
        /// label hit rectangles.
        /// </summary>
        private PointF inflateSmallSize;

        /// <summary>
        /// PaddingPixels converted to data units in OnReset. It separates tick text from labels,
        /// and rows or columns of labels from each other.
        /// </summary>
        private PointF paddingSize;

        /// <summary>
        /// A square the size of the scene font in data units, reset in each OnUpdate. Two of its
        /// sides are reserved beside every label when deciding whether labels fit in a column.
        /// </summary>
        private PointF selectionIndicatorSize;

        /// <summary>
        /// Pixel version of the same font-sized square, used to draw the selection indicator next
        /// to the selected display set's label.
        /// </summary>
        private GraphicsSize selectionIndicatorSizes;

        /// <summary>
        /// Tick length in data units, converted from tickSizePixels in OnUpdate; added to each axis
        /// thickness during layout.
        /// </summary>
        private PointF tickSize;

        /// <summary>
        /// Tick length in pixels, used when drawing ticks and when placing tick text and the axis
        /// line.
        /// </summary>
        private GraphicsSize tickSizePixels;

        #endregion Instance Variables

        /// <summary>
        /// The horizontal padding to apply to the text size for the axis.
        /// </summary>
        private const float HorizontalAxisTextPaddingMultiplier = 1.5f;

        /// <summary>
        /// The padding to apply to the axis.
        /// </summary>
        private const int PaddingPixels = 1;

        /// <summary>
        /// The vertical padding to apply to the text size for the axis.
        /// </summary>
        private const float VerticalAxisTextPaddingMultiplier = 1.1f;

        #region Constructors

        /// <summary>
        /// Zoom changes are subscribed here, while border and cursor events are subscribed in
        /// OnInitialize; OnDisposeManagedResources detaches all three.
        /// </summary>
        public ScatterplotAxisRenderer(
            ILogger logger,
            IScatterplotScene scene,
            IDisplayBorder border,
            IScatterplotDisplayModel displayModel,
            IScatterplotGrid grid,
            IScatterplotCursor cursor,
            IZoomController zoomController,
            IGraphicsFactory graphicsFactory
            )
            : base(logger, scene)
        {
            this.border = border;
            this.displayModel = displayModel;
            this.grid = grid;
            this.cursor = cursor;
            this.zoomController = zoomController;
            this.selectionBoxes = new List<ISelectionBox>();
            this.AxisCollection = new List<IScatterplotAxis>();
            this.axisCollectionLock = new object();
            this.zoomController.ZoomChanged += this.HandleZoomChanged;
        }

        #endregion Constructors

        #region Event Handlers

        /// <summary>
        /// Raised at the end of every RebuildAxis, including passes that found no usable
        /// scatterplot and left AxisCollection unchanged.
        /// </summary>
        public event EventHandler AxesRebuilt;

        #endregion

        /// <summary>
        /// The reference itself changes on each successful rebuild, so code holding an earlier
        /// reference keeps seeing the old axes.
        /// </summary>
        public IList<IScatterplotAxis> AxisCollection { get; private set; }

        #region Public Methods

        /// <summary>
        /// Subscribes to the display set's colour, parameter, sync and selection events when the
        /// display model already holds a scatterplot with this identifier. The graphics refresh
        /// happens even when it does not.
        /// </summary>
        public void AddDisplaySet(Guid instanceIdentifier)
        {
            this.RegisterParameterDisplaySetEvents(instanceIdentifier);
            this.RefreshGraphics();
        }

        /// <summary>
        /// Returns the first axis, in collection order, whose Bounds contains the point. When none
        /// does, or the collection is empty, the out value is null and the result is false.
        /// </summary>
        public bool CheckAxisClicked(PointF point, out IScatterplotAxis scatterplotAxis)
        {
            lock (this.axisCollectionLock)
            {
                scatterplotAxis = this.AxisCollection.FirstOrDefault(axis => axis.Bounds.Contains(point));
                return scatterplotAxis != null;
            }
        }

        /// <summary>
        /// Hit-tests parameter labels rather than axis bodies. Each label's data-space bounds are
        /// widened by InflateTargetRectangle before the containment check, so a point slightly
        /// beside a label still selects its axis. Label bounds of parameters skipped during layout
        /// stay at the array's default value.
        /// </summary>
        public IScatterplotAxis GetAxisItemAtPositionOrDefault(PointF point)
        {
            lock (this.axisCollectionLock)
            {
                foreach (var axis in this.AxisCollection)
                {
                    for (var index = 0; index < axis.LabelTextBounds.Length; index++)
                    {
                        var inflationRectDisplaySpace = axis.LabelTextBounds[index];
                        this.InflateTargetRectangle(axis, ref inflationRectDisplaySpace);
                        if (inflationRectDisplaySpace.Contains(point))
                            return axis;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same widened label test as GetAxisItemAtPositionOrDefault, but returns the
        /// display set identifier stored at the matching label index. Guid.Empty comes back when
        /// nothing is hit. It also comes back when the hit label's slot was never filled, because
        /// GenerateAxisValueLabels writes an identifier only for parameters whose display set is
        /// non-null.
        /// </summary>
        public Guid GetAxisLabelDisplaySetIdentifierAtPositionOrDefault(PointF point)
        {
            lock (this.axisCollectionLock)
            {
                foreach (var axis in this.AxisCollection)
                {
                    for (var index = 0; index < axis.LabelTextBounds.Length; index++)
                    {
                        var inflationRectDisplaySpace = axis.LabelTextBounds[index];
                        this.InflateTargetRectangle(axis, ref inflationRectDisplaySpace);
                        if (inflationRectDisplaySpace.Contains(point))
                            return axis.LabelDisplaySetIdentifier[index];
                    }
                }
            }
            return Guid.Empty;
        }
        /// <summary>
        /// Uses the first scatterplot marked selected, not the axis collection: Left and Right give
        /// its y axis, Top and Bottom its x axis. With no selected scatterplot the result is null.
        /// An AxisLocation outside these four falls through the switch and also ends in null.
        /// </summary>
        public IScatterplotAxis GetSelectedAxis(AxisLocation axisLocation)
        {
            lock (this.axisCollectionLock)
            {
                foreach (var scatterplot in this.displayModel.Scatterplots.Where(scatterplot => scatterplot.IsSelected))
                {
                    switch (axisLocation)
                    {
                        case AxisLocation.Left:
                        case AxisLocation.Right:
                            return scatterplot.YAxis;
                        case AxisLocation.Top:
                        case AxisLocation.Bottom:
                            return scatterplot.XAxis;
                    }
                }
            }
            return null;
        }

        public void OnLeftMouseUp(PointF position)
        {
            OnMouseUp(position);
        }

        /// <summary>
        /// Converts a position through the selected scatterplot's x and y axes. Both axes must
        /// exist and both conversions must succeed; otherwise the result is null.
        /// </summary>
        public ScatterplotDataPointValue PointToScatterplotDataPointValue(PointF position)
        {
            var selectedXAxis = this.GetSelectedAxis(AxisLocation.Bottom);
            var selectedYAxis = this.GetSelectedAxis(AxisLocation.Left);

            if (selectedXAxis == null || selectedYAxis == null)
            {
                return null;
            }

            string xformattedValue;
            if (!selectedXAxis.PointToFormattedValue(position, true, out xformattedValue))
            {
                return null;
            }

            string yformattedValue;
            if (!selectedYAxis.PointToFormattedValue(position, true, out yformattedValue))
            {
                return null;
            }

            return new ScatterplotDataPointValue(xformattedValue, yformattedValue);
        }

        /// <summary>
        /// Reattaches one scatterplot's x and y parameter controllers to existing or new axes using
        /// the current zoom, then empties AxisCollection. With the collection empty, drawing and
        /// hit tests find no axes until the next OnUpdate. There RebuildAxis builds a fresh set and
        /// reassigns XAxis and YAxis on every usable scatterplot.
        /// </summary>
        public void RebuildDisplaySetAxisLimits(Guid instanceIdentifier)
        {
            //Get the renderDetails that matches the instanceIdentifier                        
            //If it doesn't exist, we exit. This can happen if a session that was displayed in
            //a scatterplot is removed/closed.
            var targetScatterplot = this.displayModel.Scatterplots.FirstOrDefault(x => x.DisplaySet.InstanceIdentifier == instanceIdentifier);
            if (targetScatterplot == null) return;

            // Index 0 is the x parameter and index 1 the y parameter, the same convention
            // RebuildAxis uses; the display set is expected to hold both.
            var xAxisParameter = targetScatterplot.DisplaySet.ParameterControllers[0];

            //Build a list of all the axes excluding null values that are currently in the axis collection.
            var xAxisList = this.displayModel.Scatterplots.Select(x => x.XAxis).Where(x => x != null).ToList();

            //Compute the xAxis display max/min from the parameter controller and zoom controller.
            var xAxisDisplayMin = ExtendedMath.Lerp(xAxisParameter.DisplayMinimum, xAxisParameter.DisplayMaximum, this.zoomController.CurrentZoom.XAxisMinimum);
            // With linear interpolation, a parameter displayed over 0 to 200 and a zoom window of
            // 0.25 to 0.75 gives an axis from 50 to 150. The bounds are compared with exact
            // equality below, so only identical results share an axis.
            var xAxisDisplayMax = ExtendedMath.Lerp(xAxisParameter.DisplayMinimum, xAxisParameter.DisplayMaximum, this.zoomController.CurrentZoom.XAxisMaximum);
            //Find any axes from our collection that match all of the following criteria:
            //  Must have an AxisLocation value of Bottom
            //  The minimum value must equal the minimum calculated in the previous step
            //  The maximum value must equal the maximum calculated in the previous step
            //  The units of the axis must be equal to the units of the scatterplot's current x axis
            var xAxisMatch =
                xAxisList.FirstOrDefault(
                    x =>
                        x.Location == AxisLocation.Bottom &&
                        x.Minimum.Equals(xAxisDisplayMin) &&
                        x.Maximum.Equals(xAxisDisplayMax)&& x.Units == targetScatterplot.XAxis?.Units);

            // The units compared here come from the target's current x axis through a
            // null-conditional access, so they are null when it has none.
            if (xAxisMatch != null)
                //If such an axis exists, we should set the scatterplotRenderDetails XAxis to the matching axis and add our parameterController
                //to it. We don't need to create an new axis.
            {
                targetScatterplot.XAxis = xAxisMatch;
                xAxisMatch.Parameters.Add(xAxisParameter);
            }
            else
                //If no such axis exists, we need to create it
            {
                // A new axis takes the candidate count as its DisplayIndex and its colour from
                // this scatterplot; with two existing x axes the new one gets index 2.
                targetScatterplot.XAxis = CreateAxis(AxisLocation.Bottom, xAxisList, targetScatterplot, xAxisParameter, xAxisDisplayMin, xAxisDisplayMax);
            }

            //Repeat the same process but for the y axis.
            var yAxisParameter = targetScatterplot.DisplaySet.ParameterControllers[1];
            // Built from YAxis values only, so the x assignment above does not change the
            // candidates.
            var yAxisList = this.displayModel.Scatterplots.Select(x => x.YAxis).Where(x => x != null).ToList();

            var yAxisDisplayMin = ExtendedMath.Lerp(yAxisParameter.DisplayMinimum, yAxisParameter.DisplayMaximum, this.zoomController.CurrentZoom.YAxisMinimum);
            var yAxisDisplayMax = ExtendedMath.Lerp(yAxisParameter.DisplayMinimum, yAxisParameter.DisplayMaximum, this.zoomController.CurrentZoom.YAxisMaximum);

            var yAxisMatch =
                yAxisList.FirstOrDefault(
                    x =>
                        x.Location == AxisLocation.Left &&
                        x.Minimum.Equals(yAxisDisplayMin) &&
                        x.Maximum.Equals(yAxisDisplayMax) &&
                        x.Units == yAxisParameter.Units);

            if (yAxisMatch != null)
            {
                targetScatterplot.YAxis = yAxisMatch;
                yAxisMatch.Parameters.Add(yAxisParameter);
            }
            else
            {
                targetScatterplot.YAxis = CreateAxis(AxisLocation.Left, yAxisList, targetScatterplot, yAxisParameter, yAxisDisplayMin, yAxisDisplayMax);
            }

            // Only the collection is emptied; the axes just assigned stay on the scatterplot
            // objects until RebuildAxis replaces them.
            lock (this.axisCollectionLock)
            {
                this.AxisCollection.Clear();
            }
            this.RefreshGraphics();
        }

        /// <summary>
        /// Detaches the display set's events, or logs an error when the model no longer knows the
        /// identifier; the refresh runs in both cases.
        /// </summary>
        public void RemoveDisplaySet(Guid instanceIdentifier)
        {
            this.UnsubscribeFromEventsOnParameterDisplaySet(instanceIdentifier);
            this.RefreshGraphics();
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Detaches every handler this class attached, including those on each display set still in
        /// the model, and clears both the selection boxes and the axis collection.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            this.zoomController.ZoomChanged -= this.HandleZoomChanged;
            this.border.Updated -= this.HandleBorderUpdated;
            this.cursor.Updated -= this.HandleCursorUpdated;
            this.selectionBoxes.Clear();
            foreach (var scatterplot in this.displayModel.Scatterplots)
            {
                this.UnsubscribeFromEventsOn(scatterplot.DisplaySet);
            }
            this.AxisCollection.Clear();
        }

        /// <summary>
        /// Draws the static part of every axis: ticks, tick text and the axis line, all in pixel
        /// coordinates computed by GenerateAxis. The tick arrays are indexed together, so they must
        /// share one length per axis.
        /// </summary>
        protected override void OnDrawGraphics(IGraphics graphics)
        {
            if (!this.Enabled)
                return;

            lock (this.axisCollectionLock)
            {
                if (!this.AxisCollection.Any())
                    return;

                foreach (var axis in this.AxisCollection)
                {
                    var left = axis.PixelBounds.Left;
                    var top = axis.PixelBounds.Top;
                    var right = axis.PixelBounds.Right;
                    var bottom = axis.PixelBounds.Bottom;
                    //Always draws the first axis in white
                    AtlasColor axisColor = (axis.DisplayIndex == 0) ? AtlasColors.White : axis.Color;

                    // Print mode maps whichever colour was chosen, white included, through
                    // GetPrintColour.
                    if (Scene.IsInPrintMode)
                    {
                        axisColor = AtlasColors.GetPrintColour(axisColor);
                    }

                    // One text anchor per tick; every tick string is drawn by the single call
                    // after the loop.
                    var tickTextBoundaries = new GraphicsPoint[axis.TickOffset.Length];
                    for (var index = 0; index < axis.TickOffset.Length; index++)
                    {
                        var tickLocation = axis.TickLocation[index];
                        var tickTextExtents = axis.TickTextExtents[index];
                        var tickTextWidth = tickTextExtents.Width;
                        var tickTextHeight = tickTextExtents.Height;
                        // Bottom axes get a tick extending tickSizePixels.Height from the tick
                        // location, with the text centred on it; for example, 40-pixel-wide text
                        // at x 200 starts at 180. Every other location is treated as a left axis:
                        // the tick runs leftward, and the text is right-aligned against the tick's
                        // end and centred vertically.
                        if (axis.Location == AxisLocation.Bottom)
                        {
                            graphics.Draw(tickLocation.X, tickLocation.Y, tickLocation.X, tickLocation.Y + this.tickSizePixels.Height, axisColor);
                            tickTextBoundaries[index] = new GraphicsPoint(tickLocation.X - tickTextWidth / 2, tickLocation.Y + this.tickSizePixels.Height);
                        }
                        else
                        {
                            graphics.Draw(tickLocation.X, tickLocation.Y, tickLocation.X - this.tickSizePixels.Width, tickLocation.Y, axisColor);
                            tickTextBoundaries[index] = new GraphicsPoint(tickLocation.X - tickTextWidth - this.tickSizePixels.Width, tickLocation.Y - tickTextHeight / 2);
                        }
                    }
                    graphics.Draw(axis.TickText, tickTextBoundaries, this.Scene.Font, axisColor, this.Scene.Background.DrawingColor);
                    // The axis line sits at the far end of the ticks: top plus tick height for
                    // bottom axes, and right minus tick width otherwise. Every tick therefore
                    // meets it.
                    if (axis.Location == AxisLocation.Bottom)
                    {
                        graphics.Draw(left, top + this.tickSizePixels.Height, right, top + this.tickSizePixels.Height, axisColor);
                    }
                    else
                    {
                        graphics.Draw(right - this.tickSizePixels.Width, top, right - this.tickSizePixels.Width, bottom, axisColor);
                    }
                }

            }
        }

        /// <summary>
        /// Draws the parameter labels and, for the selected display set, a filled indicator square
        /// beside its label. The label arrays are indexed by parameter position, so they must be
        /// sized to the current Parameters count; GenerateAxisValueLabels and
        /// GenerateAxisValueLabelsPosition both do this.
        /// </summary>
        protected override void OnDrawInteractiveGraphics(IGraphics graphics)
        {
            if (!this.Enabled)
                return;

            lock (this.axisCollectionLock)
            {
                if (!this.AxisCollection.Any())
                    return;

                foreach (var axis in this.AxisCollection)
                {
                    var parameterCount = axis.Parameters.Count;
                    for (var index = 0; index < parameterCount; index++)
                    {
                        var labelParameter = axis.Parameters[index];
                        var renderDetails = this.GetScatterplotFromParameter(labelParameter);
                        // Parameters no longer found in any scatterplot were skipped during layout
                        // as well, so their slots hold no position or text.
                        if (renderDetails == null)
                            continue;

                        var left = axis.LabelTextPixelPosition[index].X;
                        var top = axis.LabelTextPixelPosition[index].Y;
                        var height = axis.LabelTextPixelSize[index].Height;
                        var textColor = this.Scene.IsInPrintMode ? AtlasColors.GetPrintColour(axis.LabelTextColor[index]) : axis.LabelTextColor[index];
                        var displaySet = renderDetails.DisplaySet;
                        if (displaySet != null && displaySet.IsSelected)
                        {
                            // For rotated left-axis labels the square is centred on the label's
                            // thickness (height / 2) and offset by one indicator height. For
                            // horizontal labels it sits two indicator widths before the text,
                            // centred on its height.
                            if (axis.Location == AxisLocation.Left)
                                graphics.Fill(new GraphicsRectangle(new GraphicsPoint(left + height / 2 - this.selectionIndicatorSizes.Width / 2, top + this.selectionIndicatorSizes.Height), new GraphicsSize(this.selectionIndicatorSizes.Width, this.selectionIndicatorSizes.Height)), textColor);
                            else
                                graphics.Fill(new GraphicsRectangle(new GraphicsPoint(left - this.selectionIndicatorSizes.Width * 2, top + height / 2 - this.selectionIndicatorSizes.Height / 2), new GraphicsSize(this.selectionIndicatorSizes.Width, this.selectionIndicatorSizes.Height)), textColor);
                        }
                        // Rotations are stored in radians, 270 degrees for left labels and 0
                        // otherwise, and converted back to degrees for Draw.
                        var textRotation =
                            GraphicsConversions.RadToDeg(axis.LabelTextRotation[index]);
                        // Hidden parameters use the hidden text font, the same font used to
                        // measure them in GenerateAxisValueLabels.
                        var textFont =
                            labelParameter.IsHidden
                                ? this.Scene.HiddenTextFont
                                : this.Scene.Font;
                        graphics.Draw(axis.LabelText[index], left, top, textRotation, textFont, textColor, this.Scene.Background.DrawingColor);
                    }
                }

            }
        }

        /// <summary>
        /// Reserves this item in the border's SouthWest and SouthEast margins. RefreshBorderForAxes
        /// later sets their sizes, plus South and East, from the laid-out axes.
        /// </summary>
        protected override void OnInitialize()
        {
            this.border.RegisterMarginGraphicsItem(this, PaddingPixels, Position.SouthWest, 0);
            this.border.RegisterMarginGraphicsItem(this, PaddingPixels, Position.SouthEast, 0);
            this.border.Updated += this.HandleBorderUpdated;
            this.cursor.Updated += this.HandleCursorUpdated;
        }

        /// <summary>
        /// Recomputes the fixed pixel amounts in data units whenever the conversions reset, so hit
        /// inflation and padding follow the current DPI and scale.
        /// </summary>
        protected override void OnReset(IGraphicsConversions conversions)
        {
            this.paddingSize = conversions.PixelToDataSizeAdjustedForDpi(PaddingPixels, PaddingPixels);
            this.inflateSmallSize = conversions.PixelToDataSizeAdjustedForDpi(4, 4);
            this.inflateLargeSize = conversions.PixelToDataSizeAdjustedForDpi(100, 100);
        }

        /// <summary>
        /// Recomputes font-dependent sizes and then runs the full axis rebuild on every update
        /// while enabled. It always asks for an interactive redraw.
        /// </summary>
        protected override RenderType OnUpdate(IGraphics graphics, IGraphicsConversions conversions)
        {
            if (!this.Enabled)
                return RenderType.None;

            this.selectionIndicatorSize = conversions.PixelToDataSizeAdjustedForDpi((int)this.Scene.Font.Size, (int)this.Scene.Font.Size);
            this.selectionIndicatorSizes = conversions.ClientDetails.ToPixelSizesAdjustedForDpi((int)this.Scene.Font.Size);
            //1/3 of font size is how much we want to shrink the tick represented in font size
            var fontShrinkage = (this.Scene.Font.Size - 5d) / 3d;
            //Each tick is 2 pixels wide, we increase tick size by the font shrinkage times three, because we want to
            //retain at least two pixels
            var tickSizePixel = 2d + 3d * fontShrinkage;
            // The two steps above reduce to font size minus 3 pixels. Size 11 gives (11 − 5) / 3 =
            // 2, then 2 + 3 × 2 = 8, and size 5 gives 2. The cast truncates, so size 9.5 gives 6.5
            // and then 6.
            this.tickSizePixels = conversions.ClientDetails.ToPixelSizesAdjustedForDpi((int)tickSizePixel);
            this.tickSize = conversions.PixelToDataSize(this.tickSizePixels);
            this.RebuildAxis(graphics, conversions);

            return RenderType.RenderInteractiveGraphics;
        }

        #endregion Protected Methods

        /// <summary>
        /// Used only through a using block in RefreshBorderForAxes, so the entry ends when that
        /// block exits.
        /// </summary>
        private IDisposable BlockBorderRefreshForAxes()
        {
            return this.borderRefreshForAxesBlocker.Enter();
        }

        /// <summary>
        /// Chooses the tick spacing for one axis. As a side effect it copies the border's extent
        /// onto the axis along its length: Top and Bottom for left axes, Left and Right for bottom
        /// axes. A zero range sets Step to 0 and returns before that copy, and GenerateAxis treats
        /// such an axis as having no ticks.
        /// </summary>
        private void CalculateAxisStep(IGraphics graphics, IGraphicsConversions conversions, IScatterplotAxis axis)
        {
            var range = Math.Abs(axis.Maximum - axis.Minimum);
            if (Math.Abs(range) < double.Epsilon)
            {
                axis.Step = 0;
                return;
            }
            // The font height in data units is the minimum spacing per tick. Left axes use it with
            // a 10% margin; bottom axes use it only as a first guess before measuring real text
            // widths.
            var fontPixelHeight = conversions.PixelToDataHeight(this.Scene.Font.PixelHeight);
            switch (axis.Location)
            {
                case AxisLocation.Left:
                    axis.Top = this.border.Top;
                    axis.Bottom = this.border.Bottom;
                    var textMultiplierValuesVertical = fontPixelHeight * VerticalAxisTextPaddingMultiplier;
                    axis.Step = ComputeAxisStep(range, border.Height, textMultiplierValuesVertical);
                    if (double.IsNaN(axis.Step))
                    {
                        axis.Step = 0;
                        return;
                    }
                    FormatStep(axis);
                    break;
                case AxisLocation.Bottom:
                    axis.Left = border.Left;
                    axis.Right = border.Right;
                    // Iteration example: a range of 100 over a width of 500 with padded widest
                    // text of 60 gives 500 / 60 ≈ 8.3 divisions, a raw step of 12 and a rounded
                    // step of 20. The loop re-measures the text at 20 and stops once two passes
                    // agree, or after six passes.
                    axis.Step = ComputeAxisStep(range, border.Width, fontPixelHeight);
                    var tempStep = axis.Step;
                    //Iterate to create axis labels that don't overlap. 6 iterations is a tradeoff between
                    //wasting cycles on iterations when it doesn't look like we're converging
                    //and redrawing the entire axis many times
                    for (var iteration = 6; iteration > 0; iteration--)
                    {
                        var maxTextSize = this.GetMaxTextSizeFromAxis(graphics, conversions, axis).X * HorizontalAxisTextPaddingMultiplier;
                        axis.Step = ComputeAxisStep(range, border.Width, maxTextSize);
                        var newStep = axis.Step;
                        if (!ExtendedMath.Is(newStep, tempStep))
                        {
                            tempStep = newStep;
                            continue;
                        }
                        break;
                    }
                    // A NaN from ComputeAxisStep, such as a negative extent making the logarithm
                    // undefined, becomes a step of 0, so no ticks are generated.
                    if (double.IsNaN(axis.Step))
                    {
                        axis.Step = 0;
                        return;
                    }
                    FormatStep(axis);
                    break;
            }
        }

        /// <summary>
        /// Start of the stack of bottom axes: the position the border reports for this item's
        /// SouthEast slot, less that slot's current pixel size converted to data height.
        /// </summary>
        private float CalculateXStartPosition(IGraphicsConversions conversions)
        {
            return border.GetPosition(conversions, this, Position.SouthEast) - conversions.PixelToDataHeight(border.GetItemSize(this, Position.SouthEast));
        }

        /// <summary>
        /// Start of the stack of left axes: the position the border reports for the SouthWest slot,
        /// less that slot's pixel size converted to data width.
        /// </summary>
        private float CalculateYStartPosition(IGraphicsConversions conversions)
        {
            return border.GetPosition(conversions, this, Position.SouthWest) - conversions.PixelToDataWidth(border.GetItemSize(this, Position.SouthWest));
        }

        /// <summary>
        /// Rounds the largest step that still leaves room for each division up to a 1-2-2.5-5-10
        /// sequence. The raw step is the range divided by the number of divisions that fit, split
        /// into a power of ten and a leading digit. A leading digit of 1 becomes 2, 2 becomes 2.5,
        /// 3 or 4 become 5, and 5 to 9 become 10. Example: range 44, pixelRange 300 and
        /// divisionRange 30 give a raw step of 4.4, power 1, digit 4, result 5.
        /// </summary>
        private static double ComputeAxisStep(double range, double pixelRange, float divisionRange)
        {
            // A zero extent or zero division size means no division count can be formed, so the
            // whole range becomes one step.
            if (Math.Abs(pixelRange) < double.Epsilon || Math.Abs(divisionRange) < float.Epsilon)
                return range;
            var stepMax = range / (pixelRange / divisionRange);
            var stepTemp = Math.Pow(10, Math.Floor(Math.Log10(stepMax)));
            var step = Math.Floor(stepMax / stepTemp);

            if (step < 1)
                step = 1;
            else if (step < 2)
                step = 2;
            else if (step < 2.5)
                step = 2.5;
            else if (step < 5)
                step = 5;
            else
                step = 10;

            return stepTemp * step;
        }

        /// <summary>
        /// Used by RebuildDisplaySetAxisLimits. RebuildAxis builds its axes inline with the same
        /// properties, but numbers them with separate counters instead of a list count.
        /// </summary>
        private ScatterplotAxis CreateAxis(AxisLocation location, List<IScatterplotAxis> axisCollection, IScatterplotRenderDetails scatterPlotRenderDetails, IParameterController axisParameter, double minimum, double maximum)
        {
            return new ScatterplotAxis(this.border)
            {
                Location = location,
                DisplayIndex = axisCollection.Count,
                Color = this.Scene.IsInPrintMode ?
                AtlasColors.GetPrintColour(scatterPlotRenderDetails.ColorInfo.Color) :scatterPlotRenderDetails.ColorInfo.Color,
                Minimum = minimum,
                Maximum = maximum,
                Units = axisParameter.Units,
                Parameters = { axisParameter },
                ScatterplotDisplaySetIds = { scatterPlotRenderDetails.DisplaySet.InstanceIdentifier }
            };
        }

        /// <summary>
        /// Aligns the step to what the parameters' formatters can show. Each formats Step + 1, and
        /// the text is parsed back with the invariant culture, falling back to the unformatted
        /// value. The smallest result minus one becomes the step, or 1 when that difference is
        /// zero. Example: if a formatter renders 1.25 as "1.3", a step of 0.25 becomes about 0.3.
        /// With no parameters the step is left unchanged.
        /// </summary>
        private static void FormatStep(IScatterplotAxis axis)
        {
            var minimum = double.MaxValue;
            foreach (var parameterController in axis.Parameters)
            {
                double tempStep;
                if (!double.TryParse(parameterController.FormatValue(axis.Step + 1), NumberStyles.Any, CultureInfo.InvariantCulture, out tempStep))
                    tempStep = axis.Step + 1;
                if (tempStep < minimum)
                    minimum = tempStep;
            }

            if (Math.Abs(minimum - double.MaxValue) > double.Epsilon)
            {
                var diff = minimum - 1;
                axis.Step = Math.Abs(diff) < double.Epsilon ? 1 : diff;
            }
        }

        /// <summary>
        /// Positions all axes and their labels, then passes each axis' tick offsets to the grid.
        /// Within each orientation the axes are placed in descending DisplayIndex, each starting
        /// where the previous one's thickness ended. With start s and thicknesses 3 then 4, the
        /// first starts at s and the second at s + 3. An axis whose step is 0 adds no thickness, so
        /// the next one starts at the same place.
        /// </summary>
        private void GenerateAxes(IGraphics graphics, IGraphicsConversions conversions, IReadOnlyList<IScatterplotAxis> newAxisCollection)
        {
            this.selectionBoxes.Clear();
            var horizontalAxes = newAxisCollection.Where(x => x.Location == AxisLocation.Bottom).ToArray();
            var verticalAxes = newAxisCollection.Where(x => x.Location == AxisLocation.Left).ToArray();
            var xStartPosition = CalculateXStartPosition(conversions);
            var yStartPosition = CalculateYStartPosition(conversions);
            horizontalAxes.OrderByDescending(axis => axis.DisplayIndex)
                           .Aggregate(xStartPosition,
                           (current, axis) => current + GenerateAxis(graphics, conversions, axis, current));
            verticalAxes.OrderByDescending(axis => axis.DisplayIndex)
                         .Aggregate(yStartPosition,
                         (current, axis) => current + GenerateAxis(graphics, conversions, axis, current));
            // Labels are generated again here, after every axis has its final position, because
            // GenerateAxis computed them only to measure their size and never placed them.
            GenerateAxisValueLabels(graphics, conversions, newAxisCollection);
            foreach (var axis in horizontalAxes)
            {
                this.grid.UpdateGridPositions(axis.InstanceIdentifier, axis.TickOffset);
            }
            foreach (var axis in verticalAxes)
            {
                this.grid.UpdateGridPositions(axis.InstanceIdentifier, axis.TickOffset);
            }
        }

        /// <summary>
        /// Lays out one axis starting at currentInstancePosition and returns its thickness across
        /// the axis in data units. CalculateAxisStep must come first, since for non-zero ranges it
        /// sets the along-axis extent that label partitioning and the tick scale read.
        /// </summary>
        private float GenerateAxis(IGraphics graphics, IGraphicsConversions conversions, IScatterplotAxis axis, float currentInstancePosition)
        {
            CalculateAxisStep(graphics, conversions, axis);
            var maxTextSize = GetMaxTextSizeFromAxis(graphics, conversions, axis);
            var maxLabelSize = GenerateAxisValueLabels(graphics, conversions, axis);
            // Thickness is tick length + widest tick text + padding + the label block, using Y
            // components for bottom axes and X components for left ones.
            var axisOrthogonalSize = axis.Location == AxisLocation.Bottom ?
                this.tickSize.Y + maxTextSize.Y + this.paddingSize.Y + maxLabelSize.Y :
                this.tickSize.X + maxTextSize.X + this.paddingSize.X + maxLabelSize.X;

            // Both edges are shifted by one tick length from the start; bottom axes set Top and
            // Bottom, left axes set Right and Left.
            if (axis.Location == AxisLocation.Bottom)
            {
                axis.Top = currentInstancePosition + axisOrthogonalSize + this.tickSize.Y;
                axis.Bottom = currentInstancePosition + this.tickSize.Y;
            }
            else
            {
                axis.Right = currentInstancePosition + axisOrthogonalSize + this.tickSize.X;
                axis.Left = currentInstancePosition + this.tickSize.X;
            }

            // No ticks can be produced for a step of 0, so the tick arrays are not assigned and
            // the axis adds no thickness to the stacking in GenerateAxes.
            if (axis.Step <= 0)
                return 0f;

            var trueMin = axis.Minimum;
            var trueMax = axis.Maximum;
            // Reversed limits are swapped so ticks always run from the smaller value at the axis
            // start.
            if (trueMax < trueMin)
            {
                var temp = trueMin;
                trueMin = trueMax;
                trueMax = temp;
            }
            var range = trueMax - trueMin;
            var displayStart = trueMin;
            // Tick count example: minimum 3, maximum 47 and step 10 give 44 / 10 + 1 = 5 ticks. If
            // Mod returns the remainder 3, the first tick moves to 10. Since 10 + 4 × 10 = 50
            // exceeds 47, the count drops to 4 (10, 20, 30, 40). When the minimum is already a
            // multiple, as in 0 to 40, all 5 are kept.
            var updatedCount = (int)(range / axis.Step) + 1;
            var remainder = trueMin.Mod(axis.Step);
            if (Math.Abs(remainder) > double.Epsilon)
            {
                displayStart += axis.Step - remainder;
                if (displayStart + (updatedCount - 1) * axis.Step > trueMax)
                    updatedCount--;
            }

            // Pixel bounds are built from the data edges; OnDrawGraphics draws the line and ticks
            // from these.
            axis.PixelBounds = new GraphicsRectangle(conversions.DataToPixelX(axis.Left), conversions.DataToPixelY(axis.Top), conversions.DataToPixelX(axis.Right), conversions.DataToPixelY(axis.Bottom));
            axis.TickText = new string[updatedCount];
            axis.TickTextExtents = new GraphicsSize[updatedCount];
            axis.TickOffset = new float[updatedCount];
            axis.TickLocation = new GraphicsPoint[updatedCount];
            var axisLength = axis.Location == AxisLocation.Bottom ? axis.Right - axis.Left : axis.Top - axis.Bottom;
            var axisStartPosition = (axis.Location == AxisLocation.Bottom ? axis.Left : axis.Bottom);
            // Data length per unit of value: a tick at value v sits at the axis start plus (v −
            // trueMin) × this scale.
            var tickScaleValue = axisLength / range;
            var firstParameter = axis.Parameters.First();
            for (var index = 0; index < updatedCount; index++)
            {
                // Only the first parameter's formatter is used for tick text, even when several
                // parameters share the axis.
                var tickText = firstParameter.FormatValue(displayStart).Trim();
                axis.TickText[index] = tickText;
                axis.TickTextExtents[index] = this.Scene.Font.MeasureText(graphics, tickText);
                var offset = axisStartPosition + (float)((displayStart - trueMin) * tickScaleValue);
                axis.TickOffset[index] = offset;
                // Bottom ticks sit on the top pixel edge at the offset's pixel x; left ticks sit
                // on the right pixel edge at the offset's pixel y.
                if (axis.Location == AxisLocation.Bottom)
                    axis.TickLocation[index] = new GraphicsPoint(conversions.DataToPixelX(axis.TickOffset[index]), axis.PixelBounds.Top);
                else
                    axis.TickLocation[index] = new GraphicsPoint(axis.PixelBounds.Right, conversions.DataToPixelY(axis.TickOffset[index]));
                displayStart += axis.Step;
            }
            return axisOrthogonalSize;
        }

        /// <summary>
        /// Fills the per-parameter label arrays (text, measured size, colour and display set
        /// identifier) and chooses a rows × columns grid for them. It returns the label block's
        /// size as data-space X and Y extents.
        /// </summary>
        private PointF GenerateAxisValueLabels(IGraphics graphics, IGraphicsConversions conversions, IScatterplotAxis axis)
        {

            var parameterCount = axis.Parameters.Count;
            axis.LabelDisplaySetIdentifier = new Guid[parameterCount];
            axis.LabelText = new string[parameterCount];
            axis.LabelTextColor = new AtlasColor[parameterCount];
            axis.LabelTextPixelSize = new GraphicsSize[parameterCount];
            axis.LabelTextSize = new PointF[parameterCount];
            // The arrays are still replaced with empty ones before returning, so no labels from an
            // earlier parameter set remain.
            if (parameterCount == 0)
            {
                return PointF.Zero;
            }
            for (var index = 0; index < parameterCount; index++)
            {
                var labelParameter = axis.Parameters[index];
                var renderDetails = this.GetScatterplotFromParameter(labelParameter);
                if (renderDetails == null)
                    continue;

                var value = labelParameter.FormattedValue;
                var units = labelParameter.Units;
                var labelText = this.GetParameterText(labelParameter, value, units);
                axis.LabelText[index] = labelText;

                var textFont = labelParameter.IsHidden ? this.Scene.HiddenTextFont : this.Scene.Font;
                axis.LabelTextPixelSize[index] = textFont.MeasureText(graphics, labelText);

                // Left labels are drawn rotated, so their measured width and height are swapped
                // before converting to data units. LabelTextSize then always holds the label's
                // extent in data X and Y.
                if (axis.Location == AxisLocation.Left)
                    axis.LabelTextSize[index] = conversions.PixelToDataSize(new GraphicsSize(axis.LabelTextPixelSize[index].Height, axis.LabelTextPixelSize[index].Width));
                else
                    axis.LabelTextSize[index] = conversions.PixelToDataSize(axis.LabelTextPixelSize[index]);

                var displaySet = renderDetails.DisplaySet;
                if (displaySet is null)
                {
                    axis.LabelTextColor[index] = this.Scene.IsInPrintMode?
                        AtlasColors.GetPrintColour(axis.TextColor): axis.TextColor;
                }
                else
                {
                    // A single-parameter axis uses the axis text colour; when several parameters
                    // share an axis, each label takes its own scatterplot's colour.
                    if (axis.Parameters.Count == 1)
                    {
                        axis.LabelTextColor[index] = this.Scene.IsInPrintMode ?
                         AtlasColors.GetPrintColour(axis.TextColor) : axis.TextColor;
                    }
                    else
                    {
                        axis.LabelTextColor[index] = this.Scene.IsInPrintMode ?
                        AtlasColors.GetPrintColour(renderDetails.ColorInfo.Color) : renderDetails.ColorInfo.Color;
                    }
                    axis.LabelDisplaySetIdentifier[index] = displaySet.InstanceIdentifier;
                }
            }

            // Each label first gets an equal share of the axis length; with 3 parameters on an
            // axis 600 units long, each slot is 200.
            var partitionSize = 0.0;
            if (axis.Location == AxisLocation.Left)
            {
                partitionSize = axis.Top - axis.Bottom;
            }
            else
            {
                partitionSize = axis.Right - axis.Left;
            }
            partitionSize /= parameterCount;
            axis.Rows = 1;

            // A layout fits when every label plus two indicator sizes is shorter than its slot.
            // Skipped parameters have zero size and always fit.
            var fits = axis.LabelTextSize.All(ts => (axis.Location == AxisLocation.Left ? ts.Y + this.selectionIndicatorSize.Y * 2 : ts.X + this.selectionIndicatorSize.X * 2) < partitionSize);

            axis.Columns = parameterCount;
            // Adding rows reduces the columns to ceil(count / rows); for 5 labels, rows 2, 3, 4
            // and 5 give 3, 2, 2 and 1 columns. The fit is re-tested only when the column count
            // actually falls. If nothing fits, Rows ends one past the label count and Columns
            // stays at the last value tested.
            while (!fits && axis.Rows <= parameterCount)
            {
                axis.Rows++;
                var newColumns = (parameterCount / axis.Rows) + ((parameterCount % axis.Rows) != 0 ? 1 : 0);
                if (newColumns < axis.Columns)
                {
                    axis.Columns = newColumns;

                    var newPartitionSize = 0.0;
                    if (axis.Location == AxisLocation.Left)
                    {
                        newPartitionSize = axis.Top - axis.Bottom;
                    }
                    else
                    {
                        newPartitionSize = axis.Right - axis.Left;
                    }
                    newPartitionSize /= axis.Columns;

                    fits = axis.LabelTextSize.All(ts => (axis.Location == AxisLocation.Left ? ts.Y + this.selectionIndicatorSize.Y * 2 : ts.X + this.selectionIndicatorSize.X * 2) < newPartitionSize);
                }
            }
            // Every slot is sized from the largest label, so the block is that label's size times
            // the number of slots plus padding between them. For a bottom axis, 3 columns of width
            // 40 with padding 1 span 3 × 40 + 2 × 1 = 122.
            var maxWidth = axis.LabelTextSize.OrderByDescending(ts => ts.X).First().X;
            var maxHeight = axis.LabelTextSize.OrderByDescending(ts => ts.Y).First().Y;


            var lengthLabelText = 0.0f;
            var widthLabelText = 0.0f;
            // Left labels are rotated, so rows stack across the axis in X and columns run along it
            // in Y; bottom axes use the opposite pairing.
            if (axis.Location == AxisLocation.Left)
            {
                lengthLabelText = (maxWidth * axis.Rows) + (this.paddingSize.X * (axis.Rows - 1));
                widthLabelText = (maxHeight * axis.Columns) + (this.paddingSize.Y * (axis.Columns - 1));
            }
            else
            {
                lengthLabelText = (maxWidth * axis.Columns) + (this.paddingSize.X * (axis.Columns - 1));
                widthLabelText = (maxHeight * axis.Rows) + (this.paddingSize.Y * (axis.Rows - 1));
            }

            return new PointF(lengthLabelText, widthLabelText);
        }

        private void GenerateAxisValueLabels(IGraphics graphics, IGraphicsConversions conversions, IEnumerable<IScatterplotAxis> newAxisCollection)
        {
            foreach (var axis in newAxisCollection)
            {
                this.GenerateAxisValueLabels(graphics, conversions, axis);
                this.GenerateAxisValueLabelsPosition(conversions, axis);
            }
        }

        /// <summary>
        /// Places each label in its grid slot, stores its pixel position, rotation and data-space
        /// hit bounds, and adds a selection box for it. Slot size comes from the Columns value
        /// chosen in GenerateAxisValueLabels, so that method must run first on the same axis.
        /// </summary>
        private void GenerateAxisValueLabelsPosition(IGraphicsConversions conversions, IScatterplotAxis axis)
        {
            var parameterCount = axis.Parameters.Count;
            axis.LabelTextPixelPosition = new GraphicsPoint[parameterCount];
            axis.LabelTextRotation = new float[parameterCount];
            axis.LabelTextBounds = new RectangleF[parameterCount];
            if (parameterCount == 0)
            {
                return;
            }

            // Bottom-axis labels are offset by the taller of the two fonts' pixel heights,
            // converted to data units.
            var pixelHeight = Math.Max(this.Scene.Font.PixelHeight, this.Scene.HiddenTextFont.PixelHeight);
            var labelPadding = conversions.PixelToDataHeight(pixelHeight);
            float labeSize;
            if (axis.Location == AxisLocation.Left)
            {
                labeSize = (axis.Top - axis.Bottom) / axis.Columns;
            }
            else
            {
                labeSize = (axis.Right - axis.Left) / axis.Columns;
            }
            var labelCenter = labeSize / 2.0f;
            for (var index = 0; index < parameterCount; index++)
            {
                var labelParameter = axis.Parameters[index];
                var renderDetails = this.GetScatterplotFromParameter(labelParameter);
                if (renderDetails == null)
                    continue;
                float yPosition;
                float xPosition;
                var row = index / axis.Columns;
                RectangleF selectionBox;
                //Calculated different labelTextPixelPosition depending on axisLocation, labelTextPixelPosition and labelTextRotation are used only for drawing
                if (axis.Location == AxisLocation.Left)
                {
                    // Left columns are counted from the far end, so index 0 takes the last column
                    // slot, and the formula below measures each slot from Top.
                    var column = axis.Columns - 1 - (index % axis.Columns);
                    // Blank slots exist only in the last row; for example, 5 labels in a 2 × 3
                    // grid leave 1.
                    var extraBlanks = row == axis.Rows - 1 ? axis.Rows * axis.Columns - parameterCount : 0;
                    // On reaching the first label of a partly filled last row, the slot size is
                    // recomputed over the filled columns only and kept for the rest of the loop.
                    // With 1 blank in 3 columns, the remaining 2 labels share the whole length in
                    // halves.
                    if (row == axis.Rows - 1 && column == axis.Columns - 1)//decide if there is any blank slots and readapt the sizes
                    {
                        if (extraBlanks > 0)
                        {
                            var filledColumns = axis.Columns - extraBlanks;
                            labeSize = (axis.Top - axis.Bottom) / filledColumns;
                            labelCenter = labeSize / 2.0f;
                        }
                    }
                    // Each row moves outward by one padding plus the label's thickness.
                    xPosition = axis.Left + this.paddingSize.X * (row + 1) + (axis.LabelTextSize[index].X) * row;
                    yPosition = axis.Top - ((column - extraBlanks) * labeSize + labelCenter) - axis.LabelTextSize[index].Y / 2;
                    axis.LabelTextPixelPosition[index] = new GraphicsPoint(conversions.DataToPixelX(xPosition), conversions.DataToPixelY(yPosition));
                    axis.LabelTextRotation[index] = GraphicsConversions.DegToRad(270);
                    axis.LabelTextBounds[index] = new RectangleF(xPosition, yPosition, axis.LabelTextSize[index].X, axis.LabelTextSize[index].Y);
                    //Account for rotation.
                    selectionBox = new RectangleF(axis.LabelTextBounds[index].X, axis.LabelTextBounds[index].Y, axis.LabelTextBounds[index].Width, axis.LabelTextBounds[index].Height * 2);
                }
                else
                {
                    var column = index % axis.Columns;
                    // Same last-row rule as for left axes, triggered at column 0 because bottom
                    // columns count from the start.
                    if (row == axis.Rows - 1 && column == 0)//decide if there is any blank slots in the last row and readapt the sizes
                    {
                        var extraBlanks = axis.Rows * axis.Columns - parameterCount;
                        if (extraBlanks > 0)
                        {
                            var filledColumns = axis.Columns - extraBlanks;
                            labeSize = (axis.Right - axis.Left) / filledColumns;
                            labelCenter = labeSize / 2.0f;
                        }
                    }
                    // Each label is centred in its slot: with slot 200 and a 60-wide label in
                    // column 1, x is Left + 200 + 100 − 30 = Left + 270.
                    xPosition = axis.Left + (column * labeSize + labelCenter) - axis.LabelTextSize[index].X / 2;
                    // Rows step away from the ticks by padding plus label height, after clearing
                    // the tick length and one font height.
                    yPosition = axis.Top - labelPadding - tickSize.Y - (this.paddingSize.Y + axis.LabelTextSize[index].Y) * row;
                    axis.LabelTextRotation[index] = GraphicsConversions.DegToRad(0);
                    axis.LabelTextPixelPosition[index] = new GraphicsPoint(conversions.DataToPixelX(xPosition), conversions.DataToPixelY(yPosition));
                    axis.LabelTextBounds[index] = new RectangleF(xPosition, yPosition - axis.LabelTextSize[index].Y, axis.LabelTextSize[index].X, axis.LabelTextSize[index].Y);
                    //Account for rotation
                    selectionBox = new RectangleF(axis.LabelTextBounds[index].X, axis.LabelTextBounds[index].Y, axis.LabelTextBounds[index].Width * 2, axis.LabelTextBounds[index].Height);
                }
                // The selection box keeps the parameter, so a click can select its display set in
                // OnMouseUp.
                var newSelectionBox = new ParameterSelectionBox(selectionBox, labelParameter);
                this.selectionBoxes.Add(newSelectionBox);
            }
        }

        /// <summary>
        /// Measures the widest and tallest tick text in data units by formatting Minimum, Minimum +
        /// Step and so on with the first parameter's formatter. A maximum below the minimum gives a
        /// negative count and a zero size.
        /// </summary>
        private PointF GetMaxTextSizeFromAxis(IGraphics graphics, IGraphicsConversions conversions, IScatterplotAxis axis)
        {
            var maxWidth = 0.0f;
            var maxHeight = 0.0f;
            // For example, a range of 3 to 47 with step 10 measures the texts of 3, 13, 23, 33 and
            // 43.
            var count = (int)((axis.Maximum - axis.Minimum) / axis.Step) + 1;
            var firstParameter = axis.Parameters.First();
            var min = axis.Minimum;
            for (var index = 0; index < count; index++)
            {
                var tickText = firstParameter.FormatValue(min).Trim();
                var tickTextSize = this.Scene.Font.MeasureText(graphics, tickText);
                var dataTextSize = conversions.PixelToDataSize(tickTextSize);
                maxWidth = Math.Max(dataTextSize.X, maxWidth);
                maxHeight = Math.Max(dataTextSize.Y, maxHeight);
                min += axis.Step;
            }
            return new PointF(maxWidth, maxHeight);
        }

        /// <summary>
        /// Builds the label text. Without a display set it is empty. For an unselected display set
        /// it is the name with the units in brackets, e.g. "Speed(m/s)". For the selected one the
        /// value sits before the units, e.g. "Speed(12.5m/s)", with "-" when the value is empty.
        /// </summary>
        private string GetParameterText(IParameterController parameterInstance, string value, string units)
        {
            var renderDetails = this.displayModel.GetDisplaySetFromParameter(parameterInstance);
            if (renderDetails == null)
            {
                return string.Empty;
            }
            if (!renderDetails.IsSelected)
            {
                return parameterInstance.FormattedName + "(" + units + ")";
            }
            return string.Format("{0}({1}{2})", parameterInstance.FormattedName, value == string.Empty ? "-" : value, units);
        }

        /// <summary>
        /// Finds the owning scatterplot by membership in its display set's parameter list; returns
        /// null when the parameter belongs to no display set.
        /// </summary>
        private IScatterplotRenderDetails GetScatterplotFromParameter(IParameterController parameter)
        {
            return this.displayModel.Scatterplots.FirstOrDefault(
                scatterplot => scatterplot.DisplaySet.ParameterControllers.Contains(parameter));
        }

        private ISelectionBox GetSelectionBoxContaining(PointF position)
        {
            return this.selectionBoxes.FirstOrDefault(x => x.Rectangle.Contains(position));
        }

        private void HandleBorderUpdated(object sender, EventArgs eventArgs)
        {
            this.RefreshGraphics();
        }

        private void HandleCursorUpdated(object sender, EventArgs eventArgs)
        {
            this.UpdateCurrentAxisValues();
        }

        private void HandleDisplaySetIsSelectedChanged(object sender, EventArgs e)
        {
            this.RefreshGraphics();
        }

        /// <summary>
        /// Selecting makes this display set the only selected one; OnMouseUp then refreshes the
        /// graphics.
        /// </summary>
        private void HandleMouseDownOnParameter(IParameterController parameter)
        {
            var renderDetails = this.displayModel.GetDisplaySetFromParameter(parameter);
            if (renderDetails != null)
                this.SelectDisplaySet(renderDetails);
        }

        /// <summary>
        /// Adding a parameter refreshes scatterplot colours, then graphics, then visibility;
        /// removal below does the same.
        /// </summary>
        private void HandleParameterDisplaySetParameterAdded(object sender, ParameterControllerEventArgs eventArgs)
        {
            this.RefreshScatterplotColors();
            this.RefreshGraphics();
            this.RefreshVisbility();
        }

        private void HandleParameterDisplaySetParameterRemoved(object sender, IdentifierEventArgs<Guid> eventArgs)
        {
            this.RefreshScatterplotColors();
            this.RefreshGraphics();
            this.RefreshVisbility();
        }

        private void HandleScatterplotDisplaySetColorChanged(object sender, EventArgs e)
        {
            this.RefreshScatterplotColors();
            this.RefreshGraphics();
        }

        private void HandleSyncedToCompositeSessionKey(object sender, EventArgs e)
        {
            this.RefreshScatterplotColors();
            this.RefreshGraphics();
        }

        private void HandleZoomChanged(object sender, EventArgs e)
        {
            this.RefreshGraphics();
        }

        /// <summary>
        /// Inflates the rectangle by a certain amount
        /// </summary>
        /// <param name="axis">The axis being investigated</param>
        /// <param name="targetRectangle">The target rectangle, in data space</param>
        private void InflateTargetRectangle(IScatterplotAxis axis, ref RectangleF targetRectangle)
        {
            // Bottom and top labels are widened by the large amount horizontally and the small
            // amount vertically, and left and right labels the reverse, so the larger widening
            // always runs along the axis.
            var xInflate = 0.0f;
            var yInflate = 0.0f;
            if (axis.Location == AxisLocation.Bottom
                || axis.Location == AxisLocation.Top)
            {
                xInflate = this.inflateLargeSize.X;
                yInflate = this.inflateSmallSize.Y;
            }
            else
            {
                xInflate = this.inflateSmallSize.X;
                yInflate = this.inflateLargeSize.Y;
            }
            targetRectangle.Inflate(xInflate, yInflate);
        }

        /// <summary>
        /// GenerateAxisValueLabelsPosition adds only ParameterSelectionBox instances; any other box
        /// type reaching here raises InvalidOperationException.
        /// </summary>
        private void OnMouseUp(PointF position)
        {
            var selectionBox = this.GetSelectionBoxContaining(position);
            if (selectionBox == null)
            {
                return;
            }

            var labelSelectionBox = selectionBox as ParameterSelectionBox;
            if (labelSelectionBox != null)
            {
                this.HandleMouseDownOnParameter(labelSelectionBox.Parameter);
                this.RefreshGraphics();
                return;
            }
            throw new InvalidOperationException("Unknown type of selectable box");
        }

        /// <summary>
        /// Rebuilds the whole axis set from the display model on each update. Scatterplots are
        /// visited in display order and skipped when either parameter is missing or unavailable.
        /// Their x and y parameters join an axis already built in this pass when location, limits
        /// and units match exactly. New axes are numbered per orientation from 0, so the first axis
        /// on each side is the one drawn in white.
        /// </summary>
        private void RebuildAxis(IGraphics graphics, IGraphicsConversions conversions)
        {
            var newAxisCollection = new List<IScatterplotAxis>();
            var horizontalAxisCounter = 0;
            var verticalAxisCounter = 0;
            //For each render details (each scatterplot) from our DisplayModel. 
            //Each scatterplot has an X and Y Axis
            foreach (var scatterPlotDetails in this.displayModel.Scatterplots.OrderBy(x => x.DisplaySet.DisplayIndex))
            {
                //Get the display set from the renderDetails, as well as the paramControllers from the displayset.
                var scatterplot = scatterPlotDetails.DisplaySet;
                // Index 0 is the x parameter and index 1 the y parameter, as in
                // RebuildDisplaySetAxisLimits.
                var displaySetXParam = scatterplot.ParameterControllers[0];
                var displaySetYParam = scatterplot.ParameterControllers[1];
                // Both controllers must exist and be available; a skipped scatterplot keeps
                // whatever axes it had before.
                if (displaySetXParam is null || displaySetYParam is null)
                    continue;
                if (!displaySetXParam.IsAvailable || !displaySetYParam.IsAvailable)
                {
                    continue;
                }
                else
                {
                    //Set up our flags with the location of the axisDetails
                    var xAxisMatched = false;
                    var yAxisMatched = false;
                    //Compute our axis minimum/maximum from the zoomcontroller
                    var zoomItem = this.zoomController.CurrentZoom;
                    // All four limits use the same current zoom item, so every axis in one pass
                    // reflects the same zoom window.
                    var xAxisDisplayMin = ExtendedMath.Lerp(displaySetXParam.DisplayMinimum, displaySetXParam.DisplayMaximum, zoomItem.XAxisMinimum);
                    var xAxisDisplayMax = ExtendedMath.Lerp(displaySetXParam.DisplayMinimum, displaySetXParam.DisplayMaximum, zoomItem.XAxisMaximum);
                    var yAxisDisplayMin = ExtendedMath.Lerp(displaySetYParam.DisplayMinimum, displaySetYParam.DisplayMaximum, zoomItem.YAxisMinimum);
                    var yAxisDisplayMax = ExtendedMath.Lerp(displaySetYParam.DisplayMinimum, displaySetYParam.DisplayMaximum, zoomItem.YAxisMaximum);

                    //For each axis already in the collection, check all of the following:
                    //axis location is the location we're currently considering
                    //Minimum of current axis equals min computed above
                    //Maximum of current axis equals max computed above
                    //Units of current axis are equal to units of the parameter

                    //if they all match, set that axis to our current scatterplot's axis, add the parameter
                    //to the axis, and set the flag to indicate we don't have to create a new axis.
                    //If we don't have a single match, we need to create a new axis for this scatterplot
                    foreach (var axis in newAxisCollection)
                    {
                        if (axis.Location == AxisLocation.Bottom)
                        {
                            if (axis.Minimum.Equals(xAxisDisplayMin) &&
                                axis.Maximum.Equals(xAxisDisplayMax) &&
                                axis.Units == displaySetXParam.Units)
                            {
                                xAxisMatched = true;
                                scatterPlotDetails.XAxis = axis;
                                axis.Parameters.Add(displaySetXParam);
                                continue;
                            }
                        }
                        if (axis.Location == AxisLocation.Left)
                        {
                            if (axis.Minimum.Equals(yAxisDisplayMin) &&
                                axis.Maximum.Equals(yAxisDisplayMax) &&
                                axis.Units == displaySetYParam.Units)
                            {
                                yAxisMatched = true;
                                scatterPlotDetails.YAxis = axis;
                                axis.Parameters.Add(displaySetYParam);
                            }
                        }
                    }
                    // Doubles are matched by exact equality, so parameters with the same units but
                    // display ranges that differ even slightly get separate axes.
                    if (!xAxisMatched)
                    {
                        var xAxis = new ScatterplotAxis(this.border)
                        {
                            Location = AxisLocation.Bottom,
                            DisplayIndex = horizontalAxisCounter++,
                            Color = this.Scene.IsInPrintMode ?
                            AtlasColors.GetPrintColour(scatterPlotDetails.ColorInfo.Color):scatterPlotDetails.ColorInfo.Color,
                            Minimum = xAxisDisplayMin,
                            Maximum = xAxisDisplayMax,
                            Units = displaySetXParam.Units
                        };
                        xAxis.Parameters.Add(displaySetXParam);
                        xAxis.ScatterplotDisplaySetIds.Add(scatterplot.InstanceIdentifier);
                        scatterPlotDetails.XAxis = xAxis;
                        newAxisCollection.Add(xAxis);
                    }
                    if (!yAxisMatched)
                    {
                        var yAxis = new ScatterplotAxis(this.border)
                        {
                            Location = AxisLocation.Left,
                            DisplayIndex = verticalAxisCounter++,
                            Color = this.Scene.IsInPrintMode ?
                            AtlasColors.GetPrintColour(scatterPlotDetails.ColorInfo.Color):scatterPlotDetails.ColorInfo.Color,
                            Minimum = yAxisDisplayMin,
                            Maximum = yAxisDisplayMax,
                            Units = displaySetYParam.Units
                        };
                        yAxis.Parameters.Add(displaySetYParam);
                        yAxis.ScatterplotDisplaySetIds.Add(scatterplot.InstanceIdentifier);
                        scatterPlotDetails.YAxis = yAxis;
                        newAxisCollection.Add(yAxis);
                    }
                }
            }
            // When no scatterplot is usable, the previous AxisCollection is kept and the grid is
            // not rebuilt, though the border margins are still recomputed from it.
            if (newAxisCollection.Any())
            {
                // The grid is rebuilt from the new axes before GenerateAxes sends it their tick
                // offsets.
                this.grid.Rebuild(newAxisCollection);
                this.GenerateAxes(graphics, conversions, newAxisCollection);
                lock (this.axisCollectionLock)
                {
                    // AxisCollection receives a copy, so clearing the local list afterwards leaves
                    // the published one intact.
                    this.AxisCollection = new List<IScatterplotAxis>(newAxisCollection);
                    newAxisCollection.Clear();
                }
            }
            this.RefreshBorderForAxes(graphics, conversions);
            AxesRebuilt?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Resizes this item's border margins from the published axes. Left thicknesses sum into
        /// SouthWest and bottom thicknesses into SouthEast; half the font height goes to South and
        /// half the widest bottom tick text to East. Skipped before initialisation and while a
        /// refresh is already in progress.
        /// </summary>
        private void RefreshBorderForAxes(IGraphics graphics, IGraphicsConversions conversions)
        {
            if (!this.IsInitialized)
            {
                return;
            }

            lock (this.axisCollectionLock)
            {
                if (this.borderRefreshForAxesBlocker.Blocked)
                    return;

                using (this.BlockBorderRefreshForAxes())
                {
                    var verticalSize = 0.0f;
                    var horizontalSize = 0.0f;
                    var maxTextSize = 0.0f;

                    foreach (var axis in this.AxisCollection)
                    {
                        switch (axis.Location)
                        {
                            case AxisLocation.Left:
                                verticalSize += (axis.Right - axis.Left);
                                break;
                            case AxisLocation.Bottom:
                                horizontalSize += (axis.Top - axis.Bottom);
                                // Tick text is centred on its tick, so half the widest text can
                                // extend past the last tick; 30-unit text needs 15 at the East
                                // edge.
                                maxTextSize = Math.Max(maxTextSize, GetMaxTextSizeFromAxis(graphics, conversions, axis).X / 2);
                                break;
                        }
                    }
                    // Data-space thicknesses are converted to pixels before being handed to the
                    // border.
                    this.border.UpdateMarginGraphicsItemSize(this, Position.SouthWest, conversions.DataToPixelWidth(verticalSize));
                    this.border.UpdateMarginGraphicsItemSize(this, Position.SouthEast, conversions.DataToPixelHeight(horizontalSize));
                    // Rounded up, so a font 13 pixels high reserves 7.
                    this.border.UpdateMarginGraphicsItemSize(this, Position.South, (int)Math.Ceiling((this.Scene.Font.PixelHeight / 2f)));
                    this.border.UpdateMarginGraphicsItemSize(this, Position.East, conversions.DataToPixelWidth(maxTextSize));
                }
            }
        }

        private void RefreshScatterplotColors()
        {
            foreach (var scatterplot in this.displayModel.Scatterplots)
            {
                scatterplot.RefreshColor(this.Scene.IsInPrintMode);
            }
        }

        /// <summary>
        /// A scatterplot is visible only when each of its first ParameterCount controllers exists
        /// and is not hidden; a count of 0 makes it visible.
        /// </summary>
        private void RefreshVisbility()
        {
            foreach (var scatterplot in this.displayModel.Scatterplots)
            {
                scatterplot.Visible = scatterplot.DisplaySet.ParameterControllers.Take(scatterplot.DisplaySet.ParameterCount).All(p => p != null && !p.IsHidden);
            }
        }

        /// <summary>
        /// Looks up the scatterplot by identifier; an unknown identifier subscribes nothing and,
        /// unlike removal, is not logged.
        /// </summary>
        private void RegisterParameterDisplaySetEvents(Guid instanceIdentifier)
        {
            var scatterplotRenderDetails = this.displayModel.Scatterplots.FirstOrDefault(scatterplot => scatterplot.DisplaySet.InstanceIdentifier.Equals(instanceIdentifier));
            if (scatterplotRenderDetails == null)
            {
                return;
            }
            this.SubscribeToEventsOn(scatterplotRenderDetails.DisplaySet);
        }

        /// <summary>
        /// Selection is exclusive: every other display set is deselected, and selecting one the
        /// model does not contain deselects all.
        /// </summary>
        private void SelectDisplaySet(IScatterplotDisplaySet scatterplotSelected)
        {
            foreach (var scatterplot in this.displayModel.Scatterplots)
            {
                scatterplot.DisplaySet.IsSelected = scatterplot.DisplaySet == scatterplotSelected;
            }
        }

        private void SubscribeToEventsOn(IScatterplotDisplaySet scatterplotDisplaySet)
        {
            scatterplotDisplaySet.ColorChanged += this.HandleScatterplotDisplaySetColorChanged;
            scatterplotDisplaySet.ParameterAdded += this.HandleParameterDisplaySetParameterAdded;
            scatterplotDisplaySet.ParameterRemoved += this.HandleParameterDisplaySetParameterRemoved;
            scatterplotDisplaySet.SyncedToCompositeSessionKey += this.HandleSyncedToCompositeSessionKey;
            scatterplotDisplaySet.IsSelectedChanged += this.HandleDisplaySetIsSelectedChanged;
        }

        private void UnsubscribeFromEventsOn(IScatterplotDisplaySet scatterplotDisplaySet)
        {
            scatterplotDisplaySet.ColorChanged -= this.HandleScatterplotDisplaySetColorChanged;
            scatterplotDisplaySet.ParameterAdded -= this.HandleParameterDisplaySetParameterAdded;
            scatterplotDisplaySet.ParameterRemoved -= this.HandleParameterDisplaySetParameterRemoved;
            scatterplotDisplaySet.SyncedToCompositeSessionKey -= this.HandleSyncedToCompositeSessionKey;
            scatterplotDisplaySet.IsSelectedChanged -= this.HandleDisplaySetIsSelectedChanged;
        }

        private void UnsubscribeFromEventsOnParameterDisplaySet(Guid instanceIdentifier)
        {
            IScatterplotRenderDetails scatterplotRenderDetails;
            if (!this.displayModel.TryGetScatterplot(instanceIdentifier, out scatterplotRenderDetails))
            {
                this.Logger.Error("Failed to find scatterplot for identifier " + instanceIdentifier);
                return;
            }

            this.UnsubscribeFromEventsOn(scatterplotRenderDetails.DisplaySet);
        }

        /// <summary>
        /// Runs on cursor updates and rewrites label text in place without re-measuring, so label
        /// positions and sizes stay those of the last layout.
        /// </summary>
        private void UpdateCurrentAxisValues()
        {
            lock (this.axisCollectionLock)
            {
                foreach (var axis in this.AxisCollection)
                {
                    this.UpdateCurrentAxisValues(axis);
                }
            }
        }

        private void UpdateCurrentAxisValues(IScatterplotAxis axis)
        {
            if (axis == null)
            {
                return;
            }

            var parameterCount = axis.Parameters.Count;
            for (var index = 0; index < parameterCount; index++)
            {
                var labelParameter = axis.Parameters[index];
                var renderDetails = this.GetScatterplotFromParameter(labelParameter);
                // The value stays empty unless there is a crosshair point and this parameter's
                // scatterplot is selected, which shows as "-" in the label text.
                var value = string.Empty;
                // Units come from the axis rather than from the parameter.
                var units = axis.Units;
                var dataPoint = this.cursor.CrosshairDataPoint;
                if (dataPoint != null && renderDetails != null && renderDetails.IsSelected)
                {
                    axis.PointToFormattedValue(new PointF(dataPoint.XCoord, dataPoint.YCoord), false, out value);
                }
                var labelText = this.GetParameterText(labelParameter, value, units);
                // LabelText was sized when labels were last laid out; parameters added since then
                // have no slot until the next rebuild, so they are skipped here.
                if (index < axis.LabelText.Length)
                {
                    axis.LabelText[index] = labelText;
                }
            }
        }
    }
}
