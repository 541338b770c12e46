/*
 * Shared state that waveform graphics items read while drawing. It holds colours, fonts, border
 * extents, text and interaction item pools, and the value range. It also holds the x-axis span and
 * interval, zoom, mouse interaction mode, and display flags such as print mode and circuit stripe
 * visibility. Update accepts the x-axis mode, zoom, nano value span, mouse interaction, cursor and
 * drawing flags, and a background colour. SetClientDetails, SetTimebaseData and UpdatePointData
 * take the rest. PreUpdateGraphics takes a measurement and client details, and UpdateGraphics
 * draws with the given graphics and border and reports a RenderType. The context is disposable.
 */
using ZenteRix.Api.Core;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.InteractionItems;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.TextItems;
using static ZenteRix.Plugins.WaveformDisplay.Models.Interaction;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    internal interface IGraphicsContext : System.IDisposable
    {
        AtlasColor BackgroundColor { get; }
        IBorderExtents Border { get; }

        TextItemPool CircuitStripeTextItemPool { get; }
        IGraphicsConstants Constants { get; }
        long CurrentValue { get; }
        bool DrawLeftToRight { get; }
        IGraphicsFont Font { get; }
        IGraphicsFont FontBold { get; }
        AtlasColor ForegroundColor { get; }
        IGraphicsFactory GraphicsFactory { get; }
        InteractionItemPool InteractionItemPool { get; }
        bool IsDisplayAreaValid { get; }
        bool IsGenericXAxisMode { get; }
        bool IsInPrintMode { get; }
        bool IsReferenceCursorActive { get; }
        bool IsValidationRequired { get; }
        long MaxValue { get; }
        long MinValue { get; }
        MouseInteraction MouseInteractionMode { get; }
        ZenteRix.Plugins.WaveformDisplay.Models.SessionPointData PointData { get; }
        bool ShowCircuitStripe { get; }
        bool ShowCircuitStripeLabels { get; }
        TextItemPool TextItemPool { get; }
        IDisplayedAxisAndParameterData TimebaseData { get; }
        long XAxisEndNanoValue { get; }
        IXAxisIntervalAndSpacing XAxisIntervalAndSpacing { get; }
        long XAxisStartNanoValue { get; }
        short XAxisTextNumberOfDecimalPlaces { get; }
        double ZoomOffset { get; }
        double ZoomSize { get; }

        void PreUpdateGraphics(IGraphicsMeasurement graphicsMeasurement, ClientDetails clientDetails);

        void SetClientDetails(ClientDetails clientDetails);

        void SetTimebaseData(IDisplayedAxisAndParameterData data);

        /// <summary>
        /// The background arrives as a WPF Color, whereas BackgroundColor is read back as an
        /// AtlasColor.
        /// </summary>
        void Update(bool isGenericXAxisMode, double zoomOffset, double zoomSize, long xAxisStartNanoValue, long xAxisEndNanoValue, MouseInteraction mouseInteraction, bool isReferenceCursorActive, bool drawLeftToRight, bool showCircuitStripe, bool showCircuitStripeLabels, bool isInPrintMode, System.Windows.Media.Color backgroundColor);

        RenderType UpdateGraphics(IGraphics graphics, IBorderExtents border);

        void UpdatePointData(Models.SessionPointData pointData);
    }
}
