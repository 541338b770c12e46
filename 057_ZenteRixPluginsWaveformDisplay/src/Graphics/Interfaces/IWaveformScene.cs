/*
 * Scene contract that joins the graphics scene, render target, disposal and the renderer's clear
 * and invalidate calls. Three calls feed it. SetFromViewModel supplies the validators, display
 * cache, parameter set and property providers, and circuit stripe data. UpdateDisplayProperties
 * pushes grid, event, ordering, highlight and cursor settings. The per-frame Update takes elapsed
 * time, the session container, the x-axis range, the zoom window, mouse interaction and drawing
 * options. Update reports back through out parameters: the last rendered frame's properties,
 * whether a next frame is in progress, and an UpdateMode. Cursor, reference cursor, zoom box and
 * gradient cursor each have their own setters.
 */
using System;
using ZenteRix.Plugins.WaveformDisplay.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.Cursors;
using ZenteRix.Plugins.WaveformDisplay.ViewModels;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models.DataRequests;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.InteractionItems;
using static ZenteRix.Plugins.WaveformDisplay.Models.Interaction;
using ZenteRix.Plugins.WaveformDisplay.Models.LapMarkers;
using ZenteRix.Plugins.WaveformDisplay.Models.ParameterPropertyCache;
using ZenteRix.Plugins.WaveformDisplay.Models.Zoom;
using ZenteRix.Plugins.WaveformDisplay.Models.XAxis;
using ZenteRix.Plugins.Controls.CommonDisplayProperties;
using static ZenteRix.Plugins.Controls.CommonDisplayProperties.PluginDisplayPropertyOptions;
using Color = System.Windows.Media.Color;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    internal interface IWaveformScene : IGraphicsScene, IGraphicsRenderTarget, IDisposable, IWaveformSceneRenderer
    {
        // events
        event EventHandler<GradientCursorChangedEventArgs> GradientChanged;

        // properties
        IDisplayedAxisAndParameterData BoxedTimebaseData { get; }
        /// <summary>
        /// CurrentValue, MinValue and MaxValue are long, the same type as the x-axis start and end
        /// nano values passed to Update.
        /// </summary>
        long CurrentValue { get; }
        /// <summary>
        /// A short, matching the short cursorMinimumPrecision passed to UpdateDisplayProperties.
        /// </summary>
        short CursorPrecision { get; }
        /// <summary>
        /// Among this interface's own properties, only this one and IsInDragOffsetMode are
        /// settable.
        /// </summary>
        TimeSpan DisplayRefreshMaximumUpdateInterval { get; set; }
        bool HideCursorWhenDraggingWaveformCursor { get; }
        bool IsInDragOffsetMode { get; set; }
        long MaxValue { get; }
        long MinValue { get; }
        /// <summary>
        /// ZoomExtents has the same name and type on IZoomBox and IWaveformSceneController.
        /// </summary>
        GraphicsRectangle ZoomExtents { get; }

        // methods
        void ClearPendingUpdates();
        /// <summary>
        /// Four methods drive the gradient cursor: initialise, move, refresh, and swing-and-resize.
        /// The swing call names the dragged handle through InteractionItemType.GradientCursorType,
        /// and GradientChanged carries the gradient cursor event args.
        /// </summary>
        void InitialiseGradientCursor();
        void MoveGradientCursor(GraphicsPoint graphicsPoint);
        /// <summary>
        /// Takes the lap marker pool and show flag in the same shape as ITimebase.UpdateLapMarkers.
        /// </summary>
        void NotifyLapCollectionHasChanged(LapMarkerPool lapMarkerPool, bool shouldShowLapMarkers);
        void RefreshGradientCursor();
        void RegisterTraces(ITraceFinderConfiguration finder);
        void ResetZoomBox();
        /// <summary>
        /// Receives the image path, a show flag, and left and top offsets as ints, along with a
        /// logger and a signal bus.
        /// </summary>
        void SetBackgroundImageVars(string imageFilePath, bool showImage, int offsetLeft, int offsetTop, ILogger logger, ISignalBus signalBus);
        void SetCursorPosition(int x, int y);
        void SetCursorText(string text);
        /// <summary>
        /// Takes the same ICircuitStripeDataProvider type that
        /// ITimebase.SetCircuitStripeDataProvider accepts.
        /// </summary>
        void SetFromViewModel(ISessionValidator sessionValidator, IDisplayCache displayCache, ITimebaseValidator timebaseValidator, IParameterSetProvider parameterSetProvider, IParameterPropertyCache parameterPropertyCache, ICircuitStripeDataProvider circuitStripeDataProvider);
        void SetMouseZoomBoxCurrent(GraphicsPoint currentPoint);
        /// <summary>
        /// Mirrors IZoomBox's start and current setters. ResetZoomBox and ZoomExtents also match
        /// IZoomBox.
        /// </summary>
        void SetMouseZoomBoxStart(GraphicsPoint startPoint);
        /// <summary>
        /// Same shape as IReferenceCursor.SetCursorPositionAndText: an x pixel position and text.
        /// </summary>
        void SetReferenceCursorPositionAndText(int x, string text);
        /// <summary>
        /// Same signature as ITimebase.SetXAxisTimeOption.
        /// </summary>
        void SetXAxisTimeOption(TimeOption timeOption);
        void SwingAndResizeGradientCursor(InteractionItemType.GradientCursorType handle, GraphicsPoint point);
        /// <summary>
        /// Zoom offset and size are doubles. The start and end x values are long nano values, and
        /// the left-to-right gap is an int percentage. The three out parameters are assigned by
        /// every call. Their IFrameProperties value and in-progress flag are the same types
        /// IWaveformSceneController.Update takes as inputs.
        /// </summary>
        void Update(TimeSpan elapsedTime, ICompositeSessionContainerController compositeSessionContainerController, int compositeSessionCount, bool inOverlayMode, bool inGenericXAxisMode, long xAxisStartNanoValue, long xAxisEndNanoValue, double zoomOffset, double zoomSize, MouseInteraction mouseInteraction, bool isReferenceCursorActive, bool drawLeftToRight, int leftToRightGapPercentage, bool showCircuitStripe, bool showCircuitStripeLabels, bool isInPrintMode, Color backgroundColor, DateTime sessionEpochDate, out IFrameProperties lastRenderedFrameProperties, out bool nextFrameInProgress, out UpdateMode updates);
        /// <summary>
        /// Same signature as ITimebase.UpdateDateMarker.
        /// </summary>
        void UpdateDateMarker(bool updatedShowDateMarker);
        /// <summary>
        /// Both trace alphas are bytes, so each ranges from 0 to 255. The cursor minimum precision
        /// is a short, like CursorPrecision.
        /// </summary>
        void UpdateDisplayProperties(GridDisplayMode gridDisplayMode, bool alignGridYScale, bool showEvents, bool showDateMarker, ParameterZOrder parameterZOrder, HighlightMode highlightMode, byte traceAlphaForSelectedParameters, byte traceAlphaForNonSelectedParameters, double saleFactorForSelectedParameters, CursorMode cursorMode, short cursorMinimumPrecision);
        void UpdatePointData(SessionPointData pointData);
    }
}
