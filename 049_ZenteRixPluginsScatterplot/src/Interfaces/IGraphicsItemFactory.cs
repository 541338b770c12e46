namespace ZenteRix.Plugins.Scatterplot.Interfaces
{
    /// <summary>
    /// A factory for generating scatterplot graphics items. This is a long-lived object that's used when the scatterplot tool is active, and it holds onto the
    /// relevant services, etc, for creating new graphics items.
    /// </summary>
    internal interface IGraphicsItemFactory
    {
        /// <summary>
        /// Create the background graphics item.
        /// </summary>
        /// <param name="scene">The containing scene</param>
        IBackground CreateBackground(Scatterplot.IScatterplotScene scene);

        /// <summary>
        /// Create the display border graphics item.
        /// </summary>
        /// <param name="scene">The containing scene</param>
        IDisplayBorder CreateBorder(Scatterplot.IScatterplotScene scene);

        /// <summary>
        /// Create a RangeZoomController graphics item.
        /// </summary>
        /// <param name="scene">The containing scene</param>
        /// <param name="timelineViewProvider">The session timeline view</param>
        IRangeZoomController CreateRangeZoomController(Scatterplot.IScatterplotScene scene, ISessionTimelineViewProvider timelineViewProvider);

        /// <summary>
        /// Create the axis renderers.
        /// </summary>
        /// <param name="scene">The containing scene</param>
        /// <param name="displayBorder">The display border</param>
        /// <param name="displayModel">The display model</param>
        /// <param name="grid">The grid</param>
        /// <param name="cursor">The cursor</param>
        /// <param name="zoomController">The zoom controller</param>
        /// <param name="graphicsFactory">The graphics factory</param>
        Scatterplot.IScatterplotAxisRenderer CreateScatterplotAxisRenderer(Scatterplot.IScatterplotScene scene, IDisplayBorder displayBorder, Scatterplot.IScatterplotDisplayModel displayModel,
            Scatterplot.IScatterplotGrid grid, Scatterplot.IScatterplotCursor cursor,  IZoomController zoomController, ZenteRix.Graphics.Api.Interfaces.IGraphicsFactory graphicsFactory);

        /// <summary>
        /// Create the best fit line renderer
        /// </summary>
        /// <param name="scene">The scene</param>
        /// <param name="border">The display border</param>
        /// <param name="displayModel">The display model</param>
        /// <param name="scatterplotDataSetController">The scatterplot controller</param>
        Scatterplot.IScatterplotBestFitLineRenderer CreateScatterplotBestFitLineRenderer(Scatterplot.IScatterplotScene scene, IDisplayBorder border, Scatterplot.IScatterplotDisplayModel displayModel, Scatterplot.IScatterplotDataSetController scatterplotDataSetController);

        /// <summary>
        /// Create a best fit reference line placer
        /// </summary>
        /// <param name="scene">The scene</param>
        /// <param name="border">The border</param>
        IReferenceLinePlacer CreateReferenceLinePlacer(Scatterplot.IScatterplotScene scene, IDisplayBorder border);

        /// <summary>
        /// Create the cursor
        /// </summary>
        /// <param name="scene">The scene</param>
        /// <param name="border">The display border</param>
        /// <param name="dataSetController">The data set controller</param>
        /// <param name="displayModel">The scatterplot display model</param>
        /// <param name="timelineViewProvider">The session timeline view</param>
        Scatterplot.IScatterplotCursor CreateScatterplotCursor(Scatterplot.IScatterplotScene scene, IDisplayBorder border, Scatterplot.IScatterplotDataSetController dataSetController, Scatterplot.IScatterplotDisplayModel displayModel, ISessionTimelineViewProvider timelineViewProvider);

        /// <summary>
        /// Create the cursor value
        /// </summary>
        /// <param name="scene">The scene</param>
        /// <param name="cursor">The cursor</param>
        /// <param name="axisRenderer">The axis renderer</param>
        /// <param name="border">The display border</param>
        Scatterplot.IScatterplotCursorValue CreateScatterplotCursorValue(Scatterplot.IScatterplotScene scene, Scatterplot.IScatterplotCursor cursor, Scatterplot.IScatterplotAxisRenderer axisRenderer, IDisplayBorder border);

        /// <summary>
        /// Create the grid
        /// </summary>
        /// <param name="scene">The scene</param>
        /// <param name="border">The display border</param>
        Scatterplot.IScatterplotGrid CreateScatterplotGrid(Scatterplot.IScatterplotScene scene, IDisplayBorder border);

        /// <summary>
        /// Create the limits renderer
        /// </summary>
        /// <param name="scene">The scene</param>
        /// <param name="border">The display border</param>
        /// <param name="zoomController">The zoom controller</param>
        Scatterplot.IScatterplotLimitsRenderer CreateScatterplotLimitsRenderer(Scatterplot.IScatterplotScene scene, IDisplayBorder border, IZoomController zoomController);

        /// <summary>
        /// Create the renderer
        /// </summary>
        /// <param name="scene">The containing scene</param>
        /// <param name="border">The display border</param>
        /// <param name="displayModel">The display model</param>
        /// <param name="dataSetController">The data set controller</param>
        /// <param name="timelineViewProvider">The session timeline view</param>
        /// <param name="graphicsFactory">The graphics factory</param>
        Scatterplot.IScatterplotRenderer CreateScatterplotRenderer(Scatterplot.IScatterplotScene scene, IDisplayBorder border, Scatterplot.IScatterplotDisplayModel displayModel, Scatterplot.IScatterplotDataSetController dataSetController, ISessionTimelineViewProvider timelineViewProvider, ZenteRix.Graphics.Api.Interfaces.IGraphicsFactory graphicsFactory);

        /// <summary>
        /// Create a zoom box item
        /// </summary>
        /// <param name="scene">The scene</param>
        /// <param name="border">The display border</param>
        IZoomBox CreateScatterplotZoomBox(Scatterplot.IScatterplotScene scene, IDisplayBorder border);

        /// <summary>
        /// Create the zoom box controller
        /// </summary>
        /// <param name="border">The display border</param>
        /// <param name="zoomBox">The zoom box</param>
        /// <param name="zoomHistoryManager">The zoom history manager</param>
        Scatterplot.IScatterplotZoomBoxController CreateScatterplotZoomBoxController(IDisplayBorder border, IZoomBox zoomBox, IZoomHistoryManager zoomHistoryManager);

        /// <summary>
        /// Create the zoom level indicator graphics item.
        /// </summary>
        /// <param name="scene">The scene</param>
        /// <param name="border">The display border</param>
        /// <param name="zoomController">The zoom controller</param>
        /// <param name="zoomHistoryManager">The zoom history manager</param>
        IZoomLevelIndicator CreateScatterplotZoomLevelIndicator(Scatterplot.IScatterplotScene scene, IDisplayBorder border, IZoomController zoomController, IZoomHistoryManager zoomHistoryManager);

        /// <summary>
        /// Create the zoom history manager graphics item.
        /// </summary>
        IZoomHistoryManager CreateZoomHistoryManager();
    }
}
