/*
 * Contracts for drawing one display set. A render-details object holds the set, its axes, its draw
 * style and its color details. The factory builds it from a logger, a border, the display set, a
 * display model, a graphics factory, two cross sizes, a print-mode flag and a symbol flag. Update
 * takes conversions, a data set, Z-axis and reference-cursor state and data points,
 * GenerateGraphics appends colored lines and points, and GetGraphicsCount returns both counts
 * through out parameters.
 */
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.Scatterplot.Scatterplot.ColorBar;
using System;
using System.Collections.Generic;

namespace ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot
{
    public interface IScatterplotRenderDetails
    {
        Guid Identifier { get; }
        ScatterplotDrawStyle DrawStyle { get; set; }
        bool Visible { get; set; }
        bool IsDrawable { get; }
        bool IsSelected { get; }
        IScatterplotAxis XAxis { get; set; }
        IScatterplotAxis YAxis { get; set; }
        IScatterplotDisplaySet DisplaySet { get; }
        ColorDetails ColorInfo { get; }

        void Update(IGraphicsConversions conversions, IScatterplotDataSet dataSet, bool hasZAxis,
            bool referenceCursorEnabled, long dataPoint, double referenceCursorDataPoint);

        /// <summary>
        /// Both lists come from the caller, so one caller can collect the output of several render
        /// details into shared lists.
        /// </summary>
        void GenerateGraphics(ClientDetails clientDetails, IList<ColoredEntity<GraphicsLine>> linesToRender,
            IList<ColoredEntity<GraphicsPoint>> symbolsToRender);

        IColorBarViewModel GetColorBar();

        void ResetCaches();

        void UpdateSizes(GraphicsSize newCrossSize, GraphicsSize newLargePointCrossSize);

        void GetGraphicsCount(out int lineToRenderCount, out int symbolsToRenderCount);

        void RefreshColor(bool isInPrintMode);

        void UpdateColorBar(IColorBarViewModel colorBar);

        List<float> GetColorMap(IColorBarViewModel colorBar);

        /// <summary>
        /// Takes back the float list that GetColorMap builds from the same color bar, so the map
        /// can be built once and reused for every Z coordinate tested.
        /// </summary>
        bool IsDataPointVisible(IColorBarViewModel colorBar, List<float> colorMap, float zCoord);
    }

    public interface IScatterplotRenderDetailsFactory
    {
        IScatterplotRenderDetails Create(ILogger logger, IDisplayBorder border,
            IScatterplotDisplaySet displaySetController, IScatterplotDisplayModel displayModel,
            IGraphicsFactory graphicsFactory, GraphicsSize crossSize, GraphicsSize largePointCrossSize,
            bool isInPrintMode, bool drawWithSymbols);
    }
}
