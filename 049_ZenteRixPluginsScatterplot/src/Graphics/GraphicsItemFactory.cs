/*
 * Builds the scatterplot's graphics items. It holds the logger, colour bar provider, autoscale
 * assistant and render-details factory from construction, and the caller passes each item's
 * per-scene collaborators. The parameter lists set a creation order: the border first, since most
 * items take it; the zoom history manager before the zoom box controller and zoom level indicator;
 * and the cursor and axis renderer before the cursor value. Each method returns a new instance, so
 * the caller owns and shares the result.
 */
using System.Diagnostics.CodeAnalysis;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Diagnostics;
using ZenteRix.Api.Presentation;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Axis;
using ZenteRix.Plugins.Scatterplot.Scatterplot.BestFitLines;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Border;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Cursors;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Grid;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Limits;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Plot;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Zoom;
using ScatterplotAxisRenderer = ZenteRix.Plugins.Scatterplot.Scatterplot.Axis.ScatterplotAxisRenderer;
using ScatterplotDataSetController = ZenteRix.Plugins.Scatterplot.Scatterplot.Data.ScatterplotDataSetController;
using ScatterplotDataSetFactory = ZenteRix.Plugins.Scatterplot.Scatterplot.Data.ScatterplotDataSetControllerFactory;
using ScatterplotRenderer = ZenteRix.Plugins.Scatterplot.Scatterplot.Plot.ScatterplotRenderer;

namespace ZenteRix.Plugins.Scatterplot.Graphics;

/// <summary>
/// The attribute removes this class from code coverage reports.
/// </summary>
[ExcludeFromCodeCoverage]
internal sealed class GraphicsItemFactory : IGraphicsItemFactory
{
    #region Fields
    /// <summary>
    /// The services below are captured once and handed to every item that needs them, so all items
    /// share the same instances.
    /// </summary>
    private readonly IAutoscaleAssistant autoscaleAssistant;
    private readonly IColorBarProvider colorBarProvider;
    private readonly ILogger logger;
    private readonly IScatterplotRenderDetailsFactory scatterplotRenderDetailsFactory;
    #endregion

    #region Constructors
    /// <summary>
    /// The metrics argument is taken but not stored, so none of the created items receive it.
    /// </summary>
    public GraphicsItemFactory(
        ILogger logger,
        IColorBarProvider colorBarProvider,
        IAutoscaleAssistant autoscaleAssistant,
        IAtlasMetrics metrics,
        IScatterplotRenderDetailsFactory scatterplotRenderDetailsFactory)
    {
        this.logger = logger;
        this.colorBarProvider = colorBarProvider;
        this.autoscaleAssistant = autoscaleAssistant;
        this.scatterplotRenderDetailsFactory = scatterplotRenderDetailsFactory;
    }
    #endregion

    #region IGraphicsItemFactory implementation
    /// <summary>
    /// Background is reached by its namespace path because the class has the same name as its
    /// namespace.
    /// </summary>
    public IBackground CreateBackground(IScatterplotScene scene) => new Scatterplot.Background.Background(logger, scene);

    public IDisplayBorder CreateBorder(IScatterplotScene scene) => new DisplayBorder(logger, scene);

    /// <summary>
    /// The timeline view provider is passed through so the range zoom controller can work with the
    /// session timeline view.
    /// </summary>
    public IRangeZoomController CreateRangeZoomController(IScatterplotScene scene, ISessionTimelineViewProvider timelineViewProvider)
        => new RangeZoomController(logger, scene, timelineViewProvider);

    /// <summary>
    /// The axis renderer depends on the grid, cursor and zoom controller, so these must exist
    /// before it is created.
    /// </summary>
    public IScatterplotAxisRenderer CreateScatterplotAxisRenderer(
        IScatterplotScene scene,
        IDisplayBorder displayBorder,
        IScatterplotDisplayModel displayModel,
        IScatterplotGrid grid,
        IScatterplotCursor cursor,
        IZoomController zoomController,
        IGraphicsFactory graphicsFactory)
    {
        return new ScatterplotAxisRenderer(logger, scene, displayBorder, displayModel, grid, cursor, zoomController, graphicsFactory);
    }

    public IScatterplotBestFitLineRenderer CreateScatterplotBestFitLineRenderer(
        IScatterplotScene scene,
        IDisplayBorder border,
        IScatterplotDisplayModel displayModel,
        IScatterplotDataSetController scatterplotDataSetController)
        => new ScatterplotBestFitLineRenderer(logger, scene, border, displayModel, scatterplotDataSetController);

    public IReferenceLinePlacer CreateReferenceLinePlacer(IScatterplotScene scene, IDisplayBorder border) => new ReferenceLinePlacer(logger, scene, border);

    /// <summary>
    /// The cursor gets the data-set controller and timeline provider on top of the border and
    /// display model used by most items.
    /// </summary>
    public IScatterplotCursor CreateScatterplotCursor(
        IScatterplotScene scene,
        IDisplayBorder border,
        IScatterplotDataSetController dataSetController,
        IScatterplotDisplayModel displayModel,
        ISessionTimelineViewProvider timelineViewProvider)
        => new ScatterplotCursor(logger, scene, border, dataSetController, displayModel, timelineViewProvider);

    /// <summary>
    /// Needs both the cursor and the axis renderer, so it comes after them.
    /// </summary>
    public IScatterplotCursorValue CreateScatterplotCursorValue(
        IScatterplotScene scene,
        IScatterplotCursor cursor,
        IScatterplotAxisRenderer axisRenderer,
        IDisplayBorder border)
    {
        return new ScatterplotCursorValue(logger, scene, cursor, axisRenderer, border);
    }

    public IScatterplotGrid CreateScatterplotGrid(IScatterplotScene scene, IDisplayBorder border) => new ScatterplotGrid(logger, scene, border);

    public IScatterplotLimitsRenderer CreateScatterplotLimitsRenderer(IScatterplotScene scene, IDisplayBorder border, IZoomController zoomController)
        => new ScatterplotLimitsRenderer(logger, scene, border, zoomController);

    /// <summary>
    /// The renderer gets the most dependencies, with all three factory-held services (colour bar
    /// provider, autoscale assistant and render-details factory) added to the caller's arguments.
    /// </summary>
    public IScatterplotRenderer CreateScatterplotRenderer(
        IScatterplotScene scene,
        IDisplayBorder border,
        IScatterplotDisplayModel displayModel,
        IScatterplotDataSetController dataSetController,
        ISessionTimelineViewProvider timelineViewProvider,
        IGraphicsFactory graphicsFactory)
    {
        // The argument order must match the ScatterplotRenderer constructor: logger, scene and
        // border first, then the shared services mixed in with the caller's arguments.
        return new ScatterplotRenderer(
            logger, scene, border,
            colorBarProvider, displayModel, dataSetController, autoscaleAssistant, scatterplotRenderDetailsFactory, timelineViewProvider,
            graphicsFactory
        );
    }

    public IZoomBox CreateScatterplotZoomBox(IScatterplotScene scene, IDisplayBorder border) => new ZoomBox(logger, scene, border);

    /// <summary>
    /// Only this controller is built without the logger and scene: it works through the border, the
    /// zoom box and the history manager.
    /// </summary>
    public IScatterplotZoomBoxController CreateScatterplotZoomBoxController(IDisplayBorder border, IZoomBox zoomBox, IZoomHistoryManager zoomHistoryManager)
        => new ScatterplotZoomBoxController(border, zoomBox, zoomHistoryManager);

    public IZoomLevelIndicator CreateScatterplotZoomLevelIndicator(
        IScatterplotScene scene,
        IDisplayBorder border,
        IZoomController zoomController,
        IZoomHistoryManager zoomHistoryManager)
        => new ScatterplotZoomLevelIndicator(logger, scene, border, zoomController, zoomHistoryManager);

    /// <summary>
    /// Takes no arguments, so each call makes a separate, unshared history.
    /// </summary>
    public IZoomHistoryManager CreateZoomHistoryManager() => new ZoomHistoryManager();
    #endregion
}
