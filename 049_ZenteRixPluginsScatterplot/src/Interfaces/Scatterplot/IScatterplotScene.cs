/*
 * Contract for the scatterplot scene, a graphics scene that is also a render target and an
 * updateable item. It holds display sets, best-fit lines, the cursor, zoom, grid, background and
 * fonts. Callers push state in through its Set and Update methods and get changes back through
 * events for point, timebase, sample count, zoom, interaction mode, font, selection and axis
 * clicks. Display sets are added with a color bar name and removed by Guid singly, in bulk, or
 * from the axis renderer alone.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.Scatterplot.Input;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Grid;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Zoom;

namespace ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot
{
    public interface IScatterplotScene : IGraphicsScene, IGraphicsRenderTarget, IDisposable, IUpdateable
    {
        string Identity { get; set; }

        bool IsShutdown { get; set; }

        IScatterplotDisplayModel DisplayModel { get; }

        ScatterplotDrawStyle PrimaryDrawStyle { get; set; }

        IScatterplotBestFitLineRenderer BestFitLineRenderer { get; set; }

        IReadOnlyList<IBestFitLineParameterSet> BestFitLineParameterSets { get; }

        /// <summary>
        /// Carries the raw long value rather than an args class, the same type that UpdatePoint and
        /// SetLivePrivateInterval take.
        /// </summary>
        event EventHandler<long> PointChanged;

        event EventHandler<long> LivePrivateIntervalChanged;

        event EventHandler<TimebaseAndPointChangedEventArgs> TimebaseChanged;

        event EventHandler<TimebaseChangedEventArgs> LivePausedTimebaseChanged;

        event EventHandler<int> SampleCountChanged;

        event EventHandler<bool> ContextMenuRequested;

        /// <summary>
        /// Together with CanRedoZoomChanged, lets the user interface track whether UndoZoomBox and
        /// RedoZoomBox have anything to act on.
        /// </summary>
        event EventHandler<ZoomCapabilityChangedEventArgs> CanUndoZoomChanged;

        event EventHandler<ZoomCapabilityChangedEventArgs> CanRedoZoomChanged;

        event EventHandler<ZoomLevelChangedEventArgs> ZoomLevelChanged;

        event EventHandler<InteractionMode> InteractionModeChanged;

        event EventHandler<FontSizeChangedEventArgs> FontChanged;

        event EventHandler<SelectedScatterplotChangedEventArgs> SelectedScatterplotChanged;

        event EventHandler<Guid> AxisClicked;

        event EventHandler<IEnumerable<Guid>> AxisDoubleClicked;

        event EventHandler<IEnumerable<Guid>> AxisParametersSwitched;

        IBackground Background { get; }

        IScatterplotCursor Cursor { get; }

        IGraphicsFont Font { get; }

        IGraphicsFont HiddenTextFont { get; }

        TimeSpan DisplayRefreshMaximumUpdateInterval { get; set; }

        ICompositeSessionContainerController CompositeSessionContainerController { get; set; }

        void SetCurrentSession(ICompositeSessionController sessionController);

        void SetCurrentZoomLevel(IZoomItem zoomItem);

        void SetShowHiddenPlots(bool showHiddenPlots);

        bool SetCursorVisibility(bool visible);

        void SetLivePrivateInterval(long interval);

        void SetReferenceCursorPoint(long value);

        bool ContainsParameterDisplaySet(Guid instanceIdentifier);

        void RemoveDisplaySetBestFitLines(Guid instanceIdentifier, bool parameterSetRemoved);

        void SetReferenceCursorState(bool enabled);

        void ToggleReferenceLinePlacer(bool show);

        void SetZoomBoxModeActiveStatus(ZoomBoxState zoomBoxActive);

        void UpdateDisplaySetDataResult(Guid instanceIdentifier);

        void UpdateBestFitLineParameterSetCollection(IList<IBestFitLineParameterSet> bestFitLineParameterSets);

        void EnableBestFitLines(bool enabled);

        void EnableBestFitLineFormulas(bool enabled);

        void AddBestFitLineParameterSet(IBestFitLineParameterSet bestFitLineParameterSet);

        void Autoscale();

        void ResetAutoscale();

        void RemoveDisplaySet(Guid instanceIdentifier);

        /// <summary>
        /// Takes a sequence of identifiers, so a caller can remove several sets in one call instead
        /// of calling RemoveDisplaySet for each one.
        /// </summary>
        void RemoveDisplaySets(IEnumerable<Guid> instanceIdentifiers);

        void RemoveDisplaySetFromAxisRenderer(Guid instanceIdentifier);

        void UndoZoomBox();

        void UndoAllZooms();

        void RedoZoomBox();

        /// <summary>
        /// The first flag separates mouse zoom from other input, and the second chooses zooming in
        /// over zooming out.
        /// </summary>
        void LiveZoom(bool isMouseZoom, bool zoomIn);

        void ToggleSelectedScatterplotVisibility();

        void UpdatePoint(long point);

        void UpdateRange(long start, long end);

        void CompleteDragDropIfTargetIsValid(Point target);

        /// <summary>
        /// Follows the usual Try pattern: the result tells whether the click hit an axis parameter,
        /// and the out value holds that parameter's model.
        /// </summary>
        bool TryGetClickedAxisParameter(Point point, out ParameterSetModel parameterSetModel);

        void UpdateBackgroundColor(AtlasColor backgroundColor);

        void UpdateGridSize(GridSize size);

        void UpdateGridLines(GridLines lines);

        void UpdateCustomGridSize(int size);

        double[] GetCurrentSampleSetCoefficients(Guid displaySetIdentifier);

        double[] GetReferenceLinePlacerRelativePoints();

        void UpdateDisplayLimits(Guid instanceIdentifier);

        void UpdateLimits(Guid instanceIdentifier);

        /// <summary>
        /// Has the same signature as IScatterplotRenderer.AddScatterplotDisplaySet, so the scene
        /// can pass the set and the color bar name straight through.
        /// </summary>
        void AddScatterplotDisplaySet(IScatterplotDisplaySet scatterplotDisplaySet, string colorBarName);
    }
}
