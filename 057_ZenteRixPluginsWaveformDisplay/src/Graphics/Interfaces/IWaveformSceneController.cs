/*
 * Controller for the interactive side of the waveform: zoom, reference cursor, composite session
 * offset dragging and cursor values. It extends the graphics interaction interface.
 * SetFromViewModel wires it to an instance id, validators, the scene, two x-axis assistants, the
 * display cache, a pan and zoom assistant, a parameter set provider and an event marker tooltip
 * manager. Its Update takes the frame properties and in-progress flag that IWaveformScene.Update
 * hands out, along with lap timing, and reports an UpdateMode of its own. Events announce context
 * menu requests, cursor changes, mouse interaction mode changes and reference cursor start point
 * changes.
 */
using System;
using ZenteRix.Plugins.WaveformDisplay.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.Cursors;
using ZenteRix.Plugins.WaveformDisplay.Models.DataRequests;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache;
using static ZenteRix.Plugins.WaveformDisplay.Models.Interaction;
using ZenteRix.Plugins.WaveformDisplay.Models.ParameterPropertyCache;
using ZenteRix.Plugins.WaveformDisplay.Models.Zoom;
using ZenteRix.Plugins.WaveformDisplay.Models.XAxis;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.EventMarkerToolTip.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models.LapMarkers;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    internal interface IWaveformSceneController : ZenteRix.Graphics.Api.Interfaces.IGraphicsInteraction
    {
        // events
        event EventHandler<bool> ContextMenuRequested;
        event EventHandler<GraphicsCursor> CursorChanged;
        event EventHandler<MouseInteraction> MouseInteractionModeChanged;
        /// <summary>
        /// Carries the new start point as a long, the same type as ReferenceCursorStartPoint and
        /// SetReferenceCursorStartPoint.
        /// </summary>
        event EventHandler<long> ReferenceCursorStartPointChanged;

        // properties
        bool IsMouseOver { get; }
        /// <summary>
        /// A double, unlike the long cursor values on IWaveformScene.
        /// </summary>
        double CursorPercentage { get; }
        bool IsReferenceCursorActive { get; }
        MouseInteraction MouseInteractionMode { get; }
        long ReferenceCursorStartPoint { get; }
        GraphicsRectangle ZoomExtents { get; }
        /// <summary>
        /// IZoomStateManager stores this same pair of doubles, offset and size, per display
        /// identity string.
        /// </summary>
        double ZoomOffset { get; }
        double ZoomSize { get; }

        // methods
        void CancelZoomMode();
        void ClearPendingUpdates();
        /// <summary>
        /// Takes a rectangle and gives back left and right as ints.
        /// </summary>
        void GetHorizontalZoomRatios(GraphicsRectangle rectangle, out int left, out int right);
        /// <summary>
        /// Converts an int offset and size into the double pair used by ZoomOffset, ZoomSize and
        /// the zoom parameters of IWaveformScene.Update.
        /// </summary>
        void GetZoomRatios(int offset, int size, out double zoomOffset, out double zoomSize);
        void ResetZoom();
        void SendPointDataToDisplayControl(ICompositeSessionContainerController compositeSessionContainerController, bool inGenericXAxisMode);
        /// <summary>
        /// A plain string, the same type IZoomStateManager uses as its key.
        /// </summary>
        void SetDisplayIdentity(string displayIdentity);
        /// <summary>
        /// Both x-axis assistants share the IGenericXAxisAssistant type, which
        /// IWaveformFactory.CreateGenericXAxisAssistant builds from an x-axis mapping instance.
        /// </summary>
        void SetFromViewModel(Guid instanceIdentifier, ISessionValidator sessionValidator, IWaveformScene scene, IGenericXAxisAssistant genericXAxisAssistant, IGenericXAxisAssistant distanceXAxisAssistant, IDisplayCache displayCache, TimebasePanAndZoomAssistant timebaseHelper, ITimebaseValidator timebaseValidator, IParameterSetProvider parameterSetProvider, IEventMarkerTooltipManager eventMarkerTooltipManager);
        void SetReferenceCursorIsActive(bool isActive);
        void SetReferenceCursorStartPoint(long value);
        void SetZoomMode();
        /// <summary>
        /// Start takes the composite session whose offset is dragged, and the paired stop call
        /// takes no argument. IWaveformScene.IsInDragOffsetMode is a settable flag alongside this.
        /// </summary>
        void StartCompositeSessionOffsetDrag(ICompositeSessionController compositeSession);
        void StopCompositeSessionOffsetDrag();
        void UndoZoom(bool all);
        /// <summary>
        /// Lap duration is a long. Lap start time is a nullable long, so it may be absent, and
        /// lapReset is a separate flag.
        /// </summary>
        void Update(TimeSpan elapsedTime, ICompositeSessionContainerController compositeSessionContainerController, bool inGenericXAxisMode, IXAxisMappingInstance xAxisMappingInstance, CursorMode cursorMode, bool allowHistoricReplay, IFrameProperties lastRenderedFrameProperties, bool nextFrameInProgress, bool drawLeftToRight, long lapDuration, long? currentLapStartTime, bool lapReset, out UpdateMode updates);
        /// <summary>
        /// The session epoch date is nullable, so a call can pass no date.
        /// </summary>
        void UpdateCursorValue(DateNotation dateNotation, DateTime? sessionEpochDate);
        void ZoomIn(bool isMouseZoom);
        void ZoomIntoZoomBox();
        void ZoomOut(bool isMouseZoom);
    }
}
