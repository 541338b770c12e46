/*
 * Draws the scatterplot's cursor graphics: a full-span crosshair at the data point for the
 * timeline's current point, and tick marks around the visible data point nearest the mouse. Mouse
 * input and data-set updates recompute the hover point, and timeline point changes recompute the
 * crosshair; each change ends in RefreshGraphics. OnUpdate then turns both points into pixel line
 * segments in cursorPoints, which OnDrawInteractiveGraphics draws. A mouse press raises
 * PointChanged with the hover point's timestamp, and OnUpdate renders nothing while that event is
 * being raised. Timeline subscriptions are made in OnInitialize, and dispose drops all
 * subscriptions.
 */
using System;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Extensions;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.Scatterplot.Graphics;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Data;
using ZenteRix.Plugins.Scatterplot.Timeline;
using PointF = ZenteRix.Plugins.Scatterplot.Data.PointF;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Cursors
{
    public class ScatterplotCursor : ScatterplotGraphicsItemBase, IScatterplotCursor
    {
        private readonly IDisplayBorder border;
        private readonly IScatterplotDataSetController dataSetController;
        private readonly IScatterplotDisplayModel displayModel;
        /// <summary>
        /// Counts nested BlockRefresh scopes; while any is open, OnUpdate returns RenderType.None.
        /// </summary>
        private readonly RefCountedEntryBlocker refreshBlocker = new RefCountedEntryBlocker();

        private readonly ISessionTimelineViewProvider timelineViewProvider;
        /// <summary>
        /// Flat list of segment endpoints: entries 2k and 2k+1 are the two ends of one line, so the
        /// length must stay even.
        /// </summary>
        private GraphicsPoint[] cursorPoints;
        private ScatterplotDataPoint hoverDataPoint;
        /// <summary>
        /// Last mouse position, kept so a data-set update can find the nearest point again; it is
        /// compared directly with XCoords and YCoords, so it is in data coordinates.
        /// </summary>
        private PointF mousePos;

        private bool visible;

        public ScatterplotCursor(ILogger logger, IScatterplotScene scene, IDisplayBorder border,
            IScatterplotDataSetController dataSetController, IScatterplotDisplayModel displayModel,
            ISessionTimelineViewProvider timelineViewProvider) : base(logger,
            scene)
        {
            this.border = border;
            this.dataSetController = dataSetController;
            this.displayModel = displayModel;
            this.timelineViewProvider = timelineViewProvider;
            Visible = true;

            // Timeline events are subscribed later, in OnInitialize; this one is taken at
            // construction, and all three are released in OnDisposeManagedResources.
            this.dataSetController.ScatterplotDataSetUpdated += HandleScatterplotDataSetUpdated;
        }

        #region Event Handlers

        private void HandleScatterplotDataSetUpdated(object sender,
            ScatterplotDataSetUpdatedEventArgs scatterplotDataSetUpdatedEventArgs)
        {
            var dataSet = dataSetController.GetScatterplotDataSet(displayModel.SelectedScatterplotIdentifier);
            // All reads of the data set's arrays happen inside this AddRef scope.
            using (dataSet.AddRef())
            {
                var hoverDataPoint = HoverDataPoint;
                if (hoverDataPoint != null)
                {
                    // An exact timestamp match keeps the hover on the same sample after the data
                    // changes; if that timestamp is gone, the point nearest the last mouse
                    // position is used instead.
                    HoverDataPoint = GetDataPoint(dataSet, hoverDataPoint.Timestamp) ??
                                     GetNearestDataPoint(dataSet, GetScatterplotRenderDetails(), mousePos.X,
                                         mousePos
                                            .Y);
                }

                UpdateCrosshairDataPointFrom(dataSet);
            }

            RefreshGraphics();
        }

        private void HandlePointChanged(object sender, PointChangedEventArgs e)
        {
            var dataSet = dataSetController.GetScatterplotDataSet(displayModel.SelectedScatterplotIdentifier);
            using (dataSet.AddRef())
                UpdateCrosshairDataPointFrom(dataSet);
        }

        private void HandleRangeChanged(object sender, RangeChangedEventArgs e)
        {
            // A range change leaves both points as they are and only asks for a redraw.
            RefreshGraphics();
        }

        #endregion

        #region IScatterplotCursor Members

        public event EventHandler<ScatterplotDataPoint> HoverDataPointChanged;

        public event EventHandler<long> PointChanged;

        public ScatterplotDataPoint CrosshairDataPoint { get; private set; }

        public ScatterplotDataPoint HoverDataPoint
        {
            get => hoverDataPoint;
            private set
            {
                // Setting a value equal to the current one raises no HoverDataPointChanged.
                if (hoverDataPoint == value)
                    return;

                hoverDataPoint = value;
                OnHoverDataPointChanged(value);
            }
        }

        /// <summary>
        /// Visible hides only the crosshair; OnUpdate still builds the hover ticks when it is
        /// false.
        /// </summary>
        public bool Visible
        {
            get => visible;
            set
            {
                if (visible == value)
                    return;

                visible = value;

                RefreshGraphics();
            }
        }

        public void OnMouseDown(PointF point)
        {
            UpdateFromMouseInteraction(point, true);
        }

        public void OnMouseMove(PointF point, bool mouseDown)
        {
            UpdateFromMouseInteraction(point, mouseDown);
        }

        public void OnMouseUp(PointF point)
        {
        }

        public void OnMouseLeave(IGraphicsMouseEventState eventState)
        {
            HoverDataPoint = null;

            RefreshGraphics();
        }

        #endregion

        #region Overrides

        protected override void OnDisposeManagedResources()
        {
            dataSetController.ScatterplotDataSetUpdated -= HandleScatterplotDataSetUpdated;
            timelineViewProvider.PointChanged -= HandlePointChanged;
            timelineViewProvider.RangeChanged -= HandleRangeChanged;
        }

        protected override void OnDrawInteractiveGraphics(IGraphics graphics)
        {
            if (cursorPoints == null || cursorPoints.Length == 0)
                return;

            for (var i = 0; i < cursorPoints.Length; i += 2)
            {
                var start = cursorPoints[i];
                var end = cursorPoints[i + 1];

                // Each segment is drawn twice at the same coordinates, first in the dark colour
                // and then in the light one over it.
                graphics.Draw(start.X, start.Y, end.X, end.Y, new AtlasColor(191, 0, 0, 0));
                graphics.Draw(start.X, start.Y, end.X, end.Y, new AtlasColor(191, 255, 255, 255));
            }
        }

        protected override void OnInitialize()
        {
            timelineViewProvider.PointChanged += HandlePointChanged;
            timelineViewProvider.RangeChanged += HandleRangeChanged;
        }

        protected override RenderType OnUpdate(IGraphics graphics, IGraphicsConversions conversions)
        {
            // Returning None while blocked leaves cursorPoints as they were.
            if (!Enabled || refreshBlocker.Blocked)
                return RenderType.None;

            var crosshairPoint = CrosshairDataPoint;
            var hoverPoint = HoverDataPoint;

            // A null SelectedScatterplot does not count as undrawable; only an explicit IsDrawable
            // of false clears the cursor.
            var renderDetails = displayModel.SelectedScatterplot;

            // With nothing to mark, the previous cursorPoints are dropped so no stale lines are drawn.
            if ((crosshairPoint == null && hoverPoint == null) || renderDetails?.IsDrawable == false)
            {
                cursorPoints = null;
                return RenderType.RenderInteractiveGraphics;
            }

            var minX = conversions.DataToPixelX(border.Left);
            var maxX = conversions.DataToPixelX(border.Right);
            var maxY = conversions.DataToPixelY(border.Top);
            var minY = conversions.DataToPixelY(border.Bottom);

            // Tick geometry: 10 and 5 units converted to pixels for the display DPI; the marks lie
            // between crosshairSize and pointSize away from the point.
            var pointSize = conversions.ClientDetails.ToPixelSizesAdjustedForDpi(10);
            var crosshairSize = conversions.ClientDetails.ToPixelSizesAdjustedForDpi(5);

            // When both points are the same sample and the crosshair is visible, one combined mark
            // of 6 segments is drawn. With pixelX 100 and sizes 10 and 5, the horizontal line
            // splits into minX..90, 95..105 and 110..maxX, leaving a 5-pixel gap on each side of a
            // small centre cross; the vertical line splits the same way.
            if (crosshairPoint != null && hoverPoint != null && hoverPoint.Timestamp == crosshairPoint.Timestamp &&
                Visible)
            {
                var pixelX = conversions.DataToPixelX(hoverPoint.XCoord);
                var pixelY = conversions.DataToPixelY(hoverPoint.YCoord);

                cursorPoints = new GraphicsPoint[12];

                cursorPoints[0] = new GraphicsPoint(minX, pixelY);
                cursorPoints[1] = new GraphicsPoint(pixelX - pointSize.Width, pixelY);
                cursorPoints[2] = new GraphicsPoint(pixelX - crosshairSize.Width, pixelY);
                cursorPoints[3] = new GraphicsPoint(pixelX + crosshairSize.Width, pixelY);
                cursorPoints[4] = new GraphicsPoint(pixelX + pointSize.Width, pixelY);
                cursorPoints[5] = new GraphicsPoint(maxX, pixelY);
                cursorPoints[6] = new GraphicsPoint(pixelX, maxY);
                cursorPoints[7] = new GraphicsPoint(pixelX, pixelY - pointSize.Height);
                cursorPoints[8] = new GraphicsPoint(pixelX, pixelY - crosshairSize.Height);
                cursorPoints[9] = new GraphicsPoint(pixelX, pixelY + crosshairSize.Height);
                cursorPoints[10] = new GraphicsPoint(pixelX, pixelY + pointSize.Height);
                cursorPoints[11] = new GraphicsPoint(pixelX, minY);
            }
            else
            {
                // pointCount counts segments, 2 for the crosshair and 4 for the hover ticks, so
                // the array holds 4, 8 or 12 endpoints.
                var pointCount = 0;

                pointCount = crosshairPoint != null ? pointCount + 2 : pointCount;
                pointCount = hoverPoint != null ? pointCount + 4 : pointCount;

                cursorPoints = new GraphicsPoint[pointCount * 2];

                var i = 0;

                // The crosshair is clamped to the border in data units, so a sample outside the
                // view still shows as lines along the nearest edge; a YCoord above border.Top is
                // drawn at border.Top.
                if (crosshairPoint != null && Visible)
                {
                    var x = GetBoundedCoordinate(crosshairPoint.XCoord, border.Left, border.Right);
                    var y = GetBoundedCoordinate(crosshairPoint.YCoord, border.Bottom, border.Top);

                    var pixelX = conversions.DataToPixelX(x);
                    var pixelY = conversions.DataToPixelY(y);

                    cursorPoints[i++] = new GraphicsPoint(minX, pixelY);
                    cursorPoints[i++] = new GraphicsPoint(maxX, pixelY);
                    cursorPoints[i++] = new GraphicsPoint(pixelX, maxY);
                    cursorPoints[i++] = new GraphicsPoint(pixelX, minY);
                }

                // Hover ticks are not clamped. With pixelX 100 and sizes 10 and 5, they span
                // 90..95 and 105..110 horizontally, with the same offsets vertically, leaving the
                // point itself uncovered.
                if (hoverPoint != null)
                {
                    var pixelX = conversions.DataToPixelX(hoverPoint.XCoord);
                    var pixelY = conversions.DataToPixelY(hoverPoint.YCoord);

                    cursorPoints[i++] = new GraphicsPoint(pixelX - pointSize.Width, pixelY);
                    cursorPoints[i++] = new GraphicsPoint(pixelX - crosshairSize.Width, pixelY);

                    cursorPoints[i++] = new GraphicsPoint(pixelX, pixelY + crosshairSize.Height);
                    cursorPoints[i++] = new GraphicsPoint(pixelX, pixelY + pointSize.Height);
                    cursorPoints[i++] = new GraphicsPoint(pixelX + crosshairSize.Width, pixelY);
                    cursorPoints[i++] = new GraphicsPoint(pixelX + pointSize.Width, pixelY);
                    cursorPoints[i++] = new GraphicsPoint(pixelX, pixelY - pointSize.Height);
                    cursorPoints[i++] = new GraphicsPoint(pixelX, pixelY - crosshairSize.Height);
                }
            }

            return RenderType.RenderInteractiveGraphics;
        }

        #endregion

        #region Utilities

        private IDisposable BlockRefresh()
        {
            return refreshBlocker.Enter();
        }

        /// <summary>
        /// Clamps value into [lowerBound, upperBound]; 12 with bounds 0 and 10 gives 10.
        /// </summary>
        private float GetBoundedCoordinate(float value, float lowerBound, float upperBound)
        {
            if (value < lowerBound)
                return lowerBound;
            if (value > upperBound)
                return upperBound;
            return value;
        }

        /// <summary>
        /// Exact-match lookup: BinarySearch needs the first numDataPoints timestamps sorted
        /// ascending, and a negative result, meaning no sample has this timestamp, gives null.
        /// </summary>
        private static ScatterplotDataPoint GetDataPoint(IScatterplotDataSet dataSet, long timestamp)
        {
            var numDataPoints = dataSet.NumDataPoints;

            if (numDataPoints > 0)
            {
                var index = Array.BinarySearch(dataSet.Timestamps, 0, numDataPoints, timestamp);

                if (index >= 0 && index < numDataPoints)
                    return new ScatterplotDataPoint(dataSet.Timestamps[index], dataSet.XCoords[index],
                        dataSet.YCoords[index]);
            }

            return null;
        }

        /// <summary>
        /// Linear scan for the smallest squared distance; skipping the square root keeps the
        /// ordering. With the target at (1, 1), a sample at (0, 0) scores 2 and one at (2, 1)
        /// scores 1, so the second wins; on a tie the earlier index stays.
        /// </summary>
        private static unsafe ScatterplotDataPoint GetNearestDataPoint(IScatterplotDataSet dataSet,
            IScatterplotRenderDetails scatterplotRenderDetails, float xCoord, float yCoord)
        {
            if (dataSet.NumDataPoints <= 0)
                return null;

            var minDistance = float.MaxValue;
            var minIndex = -1;

            // The arrays are pinned so the loop can read them through raw pointers.
            fixed (long* timestamp = dataSet.Timestamps)
            fixed (float* xCoordPtr = dataSet.XCoords)
            fixed (float* yCoordPtr = dataSet.YCoords)
            fixed (float* zCoordPtr = dataSet.ZCoords)
            {
                var numDataPoints = dataSet.NumDataPoints;

                // Z filtering applies only when the set has a Z axis and render details exist; the
                // colour bar and colour map are fetched once for the whole scan.
                var is3D = !dataSet.HasNoZAxis && scatterplotRenderDetails != null;
                IColorBarViewModel colorBar = null;
                var colorMap = (System.Collections.Generic.List<float>)null;

                if (is3D)
                {
                    colorBar = scatterplotRenderDetails.GetColorBar();
                    colorMap = scatterplotRenderDetails.GetColorMap(colorBar);
                }

                for (var i = 0; i < numDataPoints; i++)
                {
                    var distance = (xCoordPtr[i] - xCoord) * (xCoordPtr[i] - xCoord) +
                                   (yCoordPtr[i] - yCoord) * (yCoordPtr[i] - yCoord);

                    // Visibility is tested only for a candidate that would beat the current
                    // minimum, which spares the check for points farther away.
                    if (distance < minDistance)
                        if (!is3D || scatterplotRenderDetails.IsDataPointVisible(colorBar, colorMap, zCoordPtr[i]))
                        {
                            minDistance = distance;
                            minIndex = i;
                        }
                }

                // Stays -1 when the colour bar hides every sample, giving null.
                if (minIndex < 0)
                    return null;

                return new ScatterplotDataPoint(timestamp[minIndex], xCoordPtr[minIndex], yCoordPtr[minIndex]);
            }
        }

        private IScatterplotRenderDetails GetScatterplotRenderDetails()
        {
            // The TryGetScatterplot result flag is ignored; a null out value makes
            // GetNearestDataPoint search in 2D.
            displayModel.TryGetScatterplot(displayModel.SelectedScatterplotIdentifier, out var scatterplotRenderDetails);
            return scatterplotRenderDetails;
        }

        private void OnHoverDataPointChanged(ScatterplotDataPoint dataPoint)
        {
            HoverDataPointChanged?.Invoke(this, dataPoint);
        }

        private void OnPointChange(long value)
        {
            PointChanged?.Invoke(this, value);
        }

        /// <summary>
        /// Snaps the crosshair to the first sample at or after the timeline point, or else to the
        /// last sample. With timestamps 10, 20 and 30: point 25 gives ~2, so 30; point 35 gives ~3,
        /// clamped to index 2, so 30; point 5 gives ~0, so 10. An empty set leaves the crosshair
        /// null.
        /// </summary>
        private void UpdateCrosshairDataPointFrom(IScatterplotDataSet dataSet)
        {
            CrosshairDataPoint = null;

            if (dataSet.NumDataPoints > 0)
            {
                var timelineView = timelineViewProvider.CurrentTimelineView;
                var index = Array.BinarySearch(dataSet.Timestamps, 0, dataSet.NumDataPoints, timelineView.Point);

                if (index < 0)
                    index = ~index;

                if (index >= dataSet.NumDataPoints)
                    index = dataSet.NumDataPoints - 1;

                CrosshairDataPoint = new ScatterplotDataPoint(dataSet.Timestamps[index], dataSet.XCoords[index],
                    dataSet.YCoords[index]);
            }

            RefreshGraphics();
        }

        private void UpdateFromMouseInteraction(PointF point, bool mouseDown)
        {
            mousePos = point;

            var dataSet = dataSetController.GetScatterplotDataSet(displayModel.SelectedScatterplotIdentifier);
            using (dataSet.AddRef())
            {
                if (dataSet.NumDataPoints > 0)
                {
                    HoverDataPoint = GetNearestDataPoint(dataSet, GetScatterplotRenderDetails(), point.X, point.Y);

                    // The hover is read back through the property, so a null result (no visible
                    // sample) raises no PointChanged.
                    if (HoverDataPoint != null & mouseDown)
                        using (BlockRefresh())
                        {
                            OnPointChange(HoverDataPoint.Timestamp);
                        }
                }
                else
                {
                    HoverDataPoint = null;
                }
            }

            RefreshGraphics();
        }

        #endregion
    }
}
