/*
 * Draws background grid lines for the scatterplot from tick positions supplied per axis. Rebuild
 * creates one entry per visible axis, and UpdateGridPositions fills in that axis's ticks. Every
 * change to positions, line mode, grid size, custom step or the display border requests a graphics
 * refresh. Each update thins the ticks according to the grid size and turns them into pixel lines
 * spanning the border, and the draw pass paints that cached list. OnInitialize subscribes to
 * border updates and disposal unsubscribes.
 */
using System.Collections.Concurrent;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Extensions;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.Scatterplot.Extensions;
using ZenteRix.Plugins.Scatterplot.Graphics;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Grid
{
    public sealed class ScatterplotGrid : ScatterplotGraphicsItemBase, IScatterplotGrid
    {
        private readonly IDisplayBorder border;
        private int customGridSize;
        private GridLines lines;
        private GridSize size;

        /// <summary>
        /// Rebuilt on every OnUpdate and only read by OnDrawGraphics, so drawing does no geometry
        /// work.
        /// </summary>
        private readonly List<ColoredEntity<GraphicsLine>> linesToDraw = new();

        public ScatterplotGrid(ILogger logger, IScatterplotScene scene, IDisplayBorder border) : base(logger, scene)
        {
            this.border = border;

            Grids = new ConcurrentDictionary<Guid, IScatterplotGridDetails>();
        }

        /// <summary>
        /// Step between kept ticks when Size is Custom. Setting an unchanged value skips the
        /// refresh, but any new value refreshes whatever the current Size is.
        /// </summary>
        public int CustomGridSize
        {
            get => customGridSize;
            set
            {
                if (customGridSize == value) return;

                customGridSize = value;

                RefreshGraphics();
            }
        }

        /// <summary>
        /// Keyed by axis InstanceIdentifier. Rebuild swaps in a whole new dictionary instead of
        /// editing this one.
        /// </summary>
        public ConcurrentDictionary<Guid, IScatterplotGridDetails> Grids { get; set; }

        public GridLines Lines
        {
            get => lines;
            set
            {
                if (lines == value) return;

                lines = value;

                RefreshGraphics();
            }
        }

        public GridSize Size
        {
            get => size;
            set
            {
                if (size == value) return;

                size = value;

                RefreshGraphics();
            }
        }

        /// <summary>
        /// Axes are walked in reverse, and TryAdd ignores a second axis with the same identifier,
        /// so the last such axis in the original list wins. An axis is skipped when all its
        /// parameters are hidden, which also holds for an axis with no parameters because All is
        /// true on an empty sequence. New entries start with no positions, so nothing is drawn
        /// until UpdateGridPositions supplies ticks.
        /// </summary>
        public void Rebuild(IList<IScatterplotAxis> axisCollection)
        {
            var grids = new ConcurrentDictionary<Guid, IScatterplotGridDetails>();
            foreach (var axis in axisCollection.Reverse())
            {
                if (axis.Parameters.All(p => p is { IsHidden: true }))
                {
                    continue;
                }

                // A bottom axis gives vertical lines and every other location gives horizontal
                // ones. The axis colour is dimmed by half and, in print mode, converted to its
                // print colour.
                var grid = new ScatterplotGridDetails
                {
                    Positions = Array.Empty<float>(),
                    Color = Scene.IsInPrintMode ? AtlasColors.GetPrintColour(axis.Color.GetDimmedColor(0.5f)) : axis.Color.GetDimmedColor(0.5f),
                    InstanceIdentifier = axis.InstanceIdentifier,
                    Orientation = axis.Location == AxisLocation.Bottom ? ZenteRix.Plugins.Scatterplot.Interfaces.Orientation.Vertical : ZenteRix.Plugins.Scatterplot.Interfaces.Orientation.Horizontal
                };

                grids.TryAdd(axis.InstanceIdentifier, grid);
            }

            Grids = grids;

            RefreshGraphics();
        }

        /// <summary>
        /// An unknown identifier is ignored with no refresh. The array is stored by reference, not
        /// copied.
        /// </summary>
        public void UpdateGridPositions(Guid instanceIdentifier, float[] positions)
        {
            if (Grids.TryGetValue(instanceIdentifier, out var gridDetails))
            {
                gridDetails.Positions = positions;

                RefreshGraphics();
            }
        }

        protected override void OnDisposeManagedResources()
        {
            border.Updated -= HandleBorderUpdated;
        }

        protected override void OnDrawGraphics(IGraphics graphics)
        {
            if (!Enabled)
            {
                return;
            }

            for (int linesToDrawIndex = 0; linesToDrawIndex < linesToDraw.Count; linesToDrawIndex++)
            {
                graphics.Draw(linesToDraw[linesToDrawIndex]);
            }
        }

        protected override void OnInitialize()
        {
            border.Updated += HandleBorderUpdated;
        }

        protected override RenderType OnUpdate(IGraphics graphics, IGraphicsConversions conversions)
        {
            if (!Enabled)
            {
                return RenderType.None;
            }

            // With Lines set to None the list stays empty but RenderGraphics is still returned, so
            // the previous frame's lines disappear.
            linesToDraw.Clear();

            foreach (var grid in Grids.Values)
            {
                if (Lines != GridLines.None)
                {
                    var positions = AdjustPositionTicksForGridSize(grid.Positions);

                    if (positions.Length != 0)
                    {
                        for (int i = 0; i < positions.Length; i++)
                        {
                            // Vertical lines sit at each X tick and run from border.Bottom to
                            // border.Top. Horizontal lines sit at each Y tick and run from
                            // border.Left to border.Right. Both the ticks and the border values go
                            // through the data-to-pixel conversion.
                            if (grid.Orientation == ZenteRix.Plugins.Scatterplot.Interfaces.Orientation.Vertical)
                            {
                                if (Lines is GridLines.All or GridLines.Vertical)
                                    linesToDraw.Add(new ColoredEntity<GraphicsLine>(
                                                        new GraphicsLine(conversions.DataToPixelX(positions[i]),
                                                                         conversions.DataToPixelY(border.Bottom),
                                                                         conversions.DataToPixelX(positions[i]),
                                                                         conversions.DataToPixelY(border.Top)),
                                                        grid.Color));
                            }
                            else
                            {
                                if (Lines is GridLines.All or GridLines.Horizontal)
                                    linesToDraw.Add(new ColoredEntity<GraphicsLine>(
                                                        new GraphicsLine(
                                                            conversions.DataToPixelX(border.Left),
                                                            conversions.DataToPixelY(positions[i]),
                                                            conversions.DataToPixelX(border.Right),
                                                            conversions.DataToPixelY(positions[i])),
                                                        grid.Color));
                            }
                        }
                    }
                }
            }

            return RenderType.RenderGraphics;
        }

        /// <summary>
        /// Keeps every step-th tick: Normal keeps every 2nd, Coarse every 4th, and Custom uses
        /// CustomGridSize. Any other size returns the input array unchanged.
        /// </summary>
        private float[] AdjustPositionTicksForGridSize(float[] positions)
        {
            IList<float> result = new List<float>();

            int step;
            switch (Size)
            {
                case GridSize.Normal:
                    step = 2;
                    break;

                case GridSize.Coarse:
                    step = 4;
                    break;

                case GridSize.Custom:
                    step = customGridSize;
                    break;

                default:
                    return positions;
            }

            // A step of zero or less, or one not smaller than the tick count, keeps only the first
            // tick. An empty input gives an empty result.
            if (step <= 0 || step >= positions.Length)
            {
                if (positions.Any())
                {
                    result.Add(positions[0]);
                }
            }
            else
            {
                int startIndex = 0;

                // rem is how many ticks lie past the last full step from index 0, and it sets the
                // starting offset. Example: 11 ticks with step 4 give rem 10 % 4 = 2, which is
                // even, so startIndex is 1 and ticks 1, 5 and 9 are kept. 10 ticks with step 2
                // give rem 1, which is odd, so startIndex is 1 and ticks 1, 3, 5, 7 and 9 are
                // kept.
                int rem = positions.Length != 0 ? (positions.Length - 1) % step : 0;

                if (rem > 0)
                {
                    if (rem % 2 == 0)
                    {
                        startIndex = rem / 2;
                    }
                    else
                    {
                        startIndex = rem;
                    }
                }

                for (int i = 0; i < positions.Length; i += step)
                {
                    // On the first pass the loop index jumps to startIndex, so the later steps
                    // count from the shifted start.
                    if (i == 0 && startIndex > 0)
                    {
                        result.Add(positions[startIndex]);
                        i = i + startIndex;
                    }
                    else result.Add(positions[i]);
                }
            }


            return result.ToArray();
        }

        /// <summary>
        /// A disabled grid ignores border changes. Enabling it again does not refresh through this
        /// handler.
        /// </summary>
        private void HandleBorderUpdated(object? sender, EventArgs eventArgs)
        {
            if (Enabled)
                RefreshGraphics();
        }
    }
}
