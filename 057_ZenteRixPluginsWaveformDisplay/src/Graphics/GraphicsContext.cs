using System.Windows;
using System.Windows.Media;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.System;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.InteractionItems;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.TextItems;
using static ZenteRix.Plugins.WaveformDisplay.Models.Interaction;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    /// <summary>
    /// Shared drawing state for one waveform display: axis range, zoom, colours, fonts, validity
    /// flags and the item pools that get refilled every frame.
    /// </summary>
    internal sealed class GraphicsContext : DisposableBase, IGraphicsContext
    {
        private IDisplayedAxisAndParameterData pendingTimebaseData;
        private double pixelsPerDip;
        private bool pointUpdateRequired;
        public TextItemPool CircuitStripeTextItemPool { get; } = new();
        public IGraphicsConstants Constants { get; } = new GraphicsConstants();

        public AtlasColor BackgroundColor { get; set; }

        public IBorderExtents Border { get; private set; }

        /// <summary>
        /// Returns 0 when there is no cursor point.
        /// </summary>
        public long CurrentValue => PointData?.CursorPoint ?? 0;

        public bool DrawLeftToRight { get; private set; }

        public IGraphicsFont Font { get; private set; }

        public IGraphicsFont FontBold { get; private set; }

        public AtlasColor ForegroundColor { get; set; }

        public IGraphicsFactory GraphicsFactory { get; }

        public InteractionItemPool InteractionItemPool { get; } = new();

        public bool IsDisplayAreaValid { get; private set; }

        public bool IsGenericXAxisMode { get; private set; }

        public bool IsInPrintMode { get; private set; }

        public bool IsReferenceCursorActive { get; private set; }

        public bool IsValidationRequired { get; private set; }

        public long MaxValue { get; private set; }

        public long MinValue { get; private set; }

        public MouseInteraction MouseInteractionMode { get; private set; }

        public SessionPointData PointData { get; } = new SessionPointData();

        public bool ShowCircuitStripe { get; private set; }

        public bool ShowCircuitStripeLabels { get; private set; }

        public IDisplayedAxisAndParameterData TimebaseData { get; private set; }

        public TextItemPool TextItemPool { get; } = new();

        public long XAxisEndNanoValue { get; private set; }

        public IXAxisIntervalAndSpacing XAxisIntervalAndSpacing { get; }

        public long XAxisStartNanoValue { get; private set; }

        public short XAxisTextNumberOfDecimalPlaces { get; private set; }

        public double ZoomOffset { get; private set; }

        public double ZoomSize { get; private set; }

        public GraphicsContext(IGraphicsFactory graphicsFactory)
        {
            GraphicsFactory = graphicsFactory;
            XAxisIntervalAndSpacing = new XAxisIntervalAndSpacing(this);
        }

        /// <summary>
        /// Timebase data set through SetTimebaseData only takes effect here, so a change is applied
        /// at the start of a frame rather than in the middle of one.
        /// </summary>
        public void PreUpdateGraphics(IGraphicsMeasurement graphicsMeasurement, ClientDetails clientDetails)
        {
            TimebaseData = pendingTimebaseData;
            var size = ClientDetails.PointsFromFontSize(clientDetails.FontSize);
            // Fonts and the measured text widths are rebuilt only when the font name, the size or
            // the DPI scale changes. Remeasuring on every frame would be costly.
            if (Font == null || Font.Family.Source != clientDetails.FontName || ExtendedMath.IsNot(Font.Size, size)
                             || ExtendedMath.IsNot(pixelsPerDip, clientDetails.PixelsPerDip))
            {
                Font = GraphicsFactory.CreateFont(clientDetails.FontName, size);
                Font.UpdateHeight(clientDetails);
                FontBold = GraphicsFactory.CreateFont(Font.Family, Font.Style, FontWeights.Bold, Font.Stretch, Font.Size,
                    GraphicsFontTextDecoration.None);
                FontBold.UpdateHeight(clientDetails);
                pixelsPerDip = clientDetails.PixelsPerDip;
                Constants.Update(graphicsMeasurement, Font, FontBold);
            }
        }

        /// <summary>
        /// A size change or the first call marks the display for validation; UpdateGraphics then
        /// runs it.
        /// </summary>
        public void SetClientDetails(ClientDetails clientDetails)
        {
            // If a resize has taken place, there is work to do...
            if (Border == null || Border.DisplayArea.Width != clientDetails.PixelWidth || Border.DisplayArea.Height != clientDetails.PixelHeight)
            {
                IsValidationRequired = true;
                IsDisplayAreaValid = false;
            }
            // Zero or negative sizes stay invalid even when the size has not changed.
            if (clientDetails.PixelWidth <= 0 || clientDetails.PixelHeight <= 0)
                IsDisplayAreaValid = false;
        }

        public void SetTimebaseData(IDisplayedAxisAndParameterData data)
        {
            pendingTimebaseData = data;
        }

        public void Update(
            bool isGenericXAxisMode,
            double zoomOffset,
            double zoomSize,
            long xAxisStartNanoValue,
            long xAxisEndNanoValue,
            MouseInteraction mouseInteraction,
            bool isReferenceCursorActive,
            bool drawLeftToRight,
            bool showCircuitStripe,
            bool showCircuitStripeLabels,
            bool isInPrintMode,
            Color backgroundColor)
        {
            IsGenericXAxisMode = isGenericXAxisMode;
            ZoomOffset = zoomOffset;
            ZoomSize = zoomSize;
            XAxisStartNanoValue = xAxisStartNanoValue;
            XAxisEndNanoValue = xAxisEndNanoValue;
            MouseInteractionMode = mouseInteraction;
            IsReferenceCursorActive = isReferenceCursorActive;
            DrawLeftToRight = drawLeftToRight;
            ShowCircuitStripe = showCircuitStripe;
            ShowCircuitStripeLabels = showCircuitStripeLabels;
            IsInPrintMode = isInPrintMode;
            BackgroundColor = backgroundColor.ToAtlasColor();
            // The foreground colour is derived from the background so text and cursors stay
            // readable after a background change.
            ForegroundColor = backgroundColor.ToComplementaryTextColor().ToAtlasColor();
        }

        /// <summary>
        /// Pools are cleared when there is no timebase, and their insert index is reset on every
        /// other frame. Items added by graphics items after this call replace the previous frame's
        /// items.
        /// </summary>
        public RenderType UpdateGraphics(IGraphics graphics, IBorderExtents border)
        {
            Border = border;
            // No timebase data: Do nothing and return a request for cleanup
            if (TimebaseData == null)
            {
                TextItemPool.ClearPool();
                InteractionItemPool.ClearPool();
                CircuitStripeTextItemPool.ClearPool();
                IsDisplayAreaValid = false;
                return RenderType.Cleanup;
            }
            // Data is valid so we can start populating the item pools.
            //  Start with setting the pools to ignore all existing items and be ready to process new ones
            //  by resetting their insert index back to 0.
            InteractionItemPool.ResetInsertIndex();
            TextItemPool.ResetInsertIndex();
            CircuitStripeTextItemPool.ResetInsertIndex();

            var forceRecalculate = false;
            // Is Validation required?
            if (!IsDisplayAreaValid || IsValidationRequired)
            {
                // Validate for first run and size transitions
                ValidateAndUpdateDisplayArea(border);
                // No matter what, we need to recalculate display elements if we are validating + recalculating the whole 9 yards
                forceRecalculate = true;
            }
            // If the display area is not valid, there is no need to continue
            if (!IsDisplayAreaValid)
                return RenderType.FromBackgroundColour;

            var traceAreaWidth = Border.TraceArea.Width;
            // Do we need to update the current pointer number?
            // Nothing to do here if we haven't been sent any pointer data to update with or the display area is not valid.
            if (pointUpdateRequired)
                UpdatePointData(PointData);                // data update

            // Check to see whether the X Axis is valid
            if (!ValidateTimebaseXAxisConfiguration(
                    traceAreaWidth,
                    TimebaseData,
                    forceRecalculate)) 
                return RenderType.FromBackgroundColour;

            IsValidationRequired = false;
            // MinValue still holds the previous frame's start, so this counts how many grid
            // intervals the axis scrolled. A zero MinValue, meaning the first frame, skips the
            // calculation.
            if (MinValue != 0 && TimebaseData.XAxisNanoInterval != 0)
            {
                TimebaseData.XAxisMovedByIntervalCount =
                    (int) ((TimebaseData.XAxisStartNanoValue - MinValue) / TimebaseData.XAxisNanoInterval);
                // Jumps larger than the trace width in intervals are treated as a new view, not a
                // scroll.
                if (System.Math.Abs(TimebaseData.XAxisMovedByIntervalCount) > traceAreaWidth)
                    TimebaseData.XAxisMovedByIntervalCount = 0;
            }

            // Saved for the scroll calculation on the next frame.
            MinValue = TimebaseData.XAxisStartNanoValue;
            MaxValue = TimebaseData.XAxisEndNanoValue;
            return RenderType.BothRenderers;
        }

        /// <summary>
        /// The flag stays set when the data cannot be processed yet, so UpdateGraphics retries on a
        /// later frame. It also stays set when MaxValue is 0 or the range is empty.
        /// </summary>
        public void UpdatePointData(SessionPointData pointData)
        {
            // Cache the pointer
            PointData.Clone(pointData);

            // Mark that you need to recalculate a future render this even after we are able to process this request
            pointUpdateRequired = true;

            // If the pointer is off screen and the display area is not valid,  there is no need to continue
            if (pointData == null || !IsDisplayAreaValid)
                return;

            // If the max value has not yet been set there is also no need to recalculate anything here
            if (MaxValue == 0 || MinValue == MaxValue)
                return;

            // If the above shortcuts have not passed, calculate!
            pointUpdateRequired = false;
        }

        protected override void OnDisposeManagedResources()
        {
            InteractionItemPool.Dispose();
            TextItemPool.Dispose();
            CircuitStripeTextItemPool.Dispose();
        }

        private void ValidateAndUpdateDisplayArea(IBorderExtents border)
        {
            // Update display area
            var displayWidth = border.DisplayArea.Width;
            var displayHeight = border.DisplayArea.Height;
            // Validate
            if (displayWidth <= 0 || displayHeight <= 0)
            {
                IsDisplayAreaValid = false;
                return;
            }

            IsDisplayAreaValid = true;
            IsValidationRequired = false;
        }

        private bool ValidateTimebaseXAxisConfiguration(
            int traceAreaWidth,
            IDisplayedAxisAndParameterData timebaseData,
            bool forceRecalculate)
        {
            // Recalculation is skipped when nothing that affects the grid has changed. The
            // previous validity result is returned instead.
            if (!forceRecalculate
                && XAxisIntervalAndSpacing.GridIntervalIsValid
                && timebaseData.XAxisNanoInterval == XAxisIntervalAndSpacing.DisplayTimebaseInterval
                && IsGenericXAxisMode == XAxisIntervalAndSpacing.InGenericXAxisMode)
                return XAxisIntervalAndSpacing.GridIntervalIsValid;

            // Determine the scaling to use for the XAxis
            XAxisIntervalAndSpacing.CalculateDisplayXAxisInterval(traceAreaWidth, timebaseData);
            XAxisTextNumberOfDecimalPlaces = XAxisIntervalAndSpacing.CursorTimebaseLabelNumOfDecimalPlaces;

            return XAxisIntervalAndSpacing.GridIntervalIsValid;
        }
    }
}
