/*
 * Keeps the value axes for all visible parameters and lays them out around the trace area. On each
 * border update it first rebuilds and measures the axis list from the parameters, merging
 * parameters whose ranges and units match. It then gives each axis a side and a stacking position
 * so that axes with overlapping vertical spans do not collide. It sizes the axes with a scratch
 * border and registers the total width of each side with the real border. Drawing walks the list
 * in order, and GetYScalePositions exposes the tick positions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api;
using ZenteRix.Api.Extensions;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Extensions;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using IParameter = ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces.IParameter;
using ZenteRix.Plugins.WaveformDisplay.Models.ParameterPropertyCache;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.InteractionItems;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.TextItems;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    internal sealed class YScales : WaveformGraphicsItemBase, IYScales
    {
        private readonly IParameters parameters;
        /// <summary>
        /// Axes from the last border update, in layout priority order; SyncYScalesToParameters
        /// replaces the list as a whole.
        /// </summary>
        private IList<YScale> yScaleList = new List<YScale>();

        public YScales(ILogger logger, IWaveformScene renderTarget, IGraphicsContext context, IParameters parameters) : base(logger, renderTarget, context)
        {
            this.parameters = parameters;
        }

        protected override void OnDrawGraphics(IGraphics graphics)
        {
            if (!Context.IsDisplayAreaValid)
            {
                return;
            }

            IBorderExtents border = Context.Border;
            IGraphicsFont font = Context.Font;
            TextItemPool textItemPool = Context.TextItemPool;
            InteractionItemPool interactionItemPool = Context.InteractionItemPool;

            for (int i = yScaleList.Count, j = 0; j < i; j++)
            {
                yScaleList[j].Draw(graphics, border, font, textItemPool, interactionItemPool);
            }
        }

        /// <summary>
        /// All measurement and layout happen in OnUpdateBorder, so this only reports the foreground
        /// render type.
        /// </summary>
        protected override RenderType OnUpdate(IGraphicsMeasurement measurement)
        {
            // Nothing
            return RenderType.Foreground;
        }

        protected override void OnUpdateBorder(IGraphicsMeasurement measurement, IBorderConfiguration border, bool firstPass)
        {
            IGraphicsFont font = Context.Font;
            // Syncing must come first: it measures each axis, and layout needs those extents and
            // widths.
            SyncYScalesToParameters(measurement, border.Extents, font);
            LayoutYScales(border);
        }

        private IBorderExtents CalculateYScalesOffsetAndWidth(
            out int maxLeftPosition,
            out int maxRightPosition)
        {
            // A scratch configuration, separate from the real border, sizes one cell per side and
            // position from the axis widths.
            BorderConfiguration borderConfiguration = new BorderConfiguration(0, 0);
            foreach (YScale yScale in yScaleList)
            {
                borderConfiguration.RegisterCell(yScale.Side == YScaleSide.Left ? BorderSide.Left : BorderSide.Right, yScale.Position, yScale.Width);
            }
            IBorderExtents boundingBorders = borderConfiguration.Extents;

            maxLeftPosition = 0;
            maxRightPosition = 0;
            foreach (YScale yScale in yScaleList)
            {
                GraphicsRectangle cell = GraphicsRectangle.Empty;
                switch (yScale.Side)
                {
                    case YScaleSide.Left:
                        cell = boundingBorders.GetCell(BorderSide.Left, yScale.Position).Extents;
                        // Offset is the distance from the trace area edge to the axis cell,
                        // measured outward on each side.
                        yScale.Offset = boundingBorders.TraceArea.Left - cell.Right;
                        maxLeftPosition = Math.Max(maxLeftPosition, yScale.Position);
                        break;
                    case YScaleSide.Right:
                        cell = boundingBorders.GetCell(BorderSide.Right, yScale.Position).Extents;
                        yScale.Offset = cell.Left - boundingBorders.TraceArea.Right;
                        maxRightPosition = Math.Max(maxRightPosition, yScale.Position);
                        break;
                }

                // Every axis in the same cell takes that cell's width, so axes stacked at one
                // position share a width.
                yScale.Width = cell.Width;
            }

            return boundingBorders;
        }

        /// <summary>
        /// Positions are stack depths on each side, and the flags say whether taking that side
        /// would push an earlier axis across. The shallower side wins. On a tie, or when one side
        /// is exactly one deeper and only the other needs a swap, the side without a swap wins.
        /// Example: left 0 with a swap against right 1 without one picks right.
        /// </summary>
        private YScaleSide DetermineBestSideForYScale(
            int leftPosition,
            bool swapLeftYScale,
            int rightPosition,
            bool swapRightYScale)
        {
            // Prefer left hand side if both axis are for the same parameter or they could want to be on either side
            if (leftPosition < rightPosition)
            {
                if (rightPosition == leftPosition + 1 && swapLeftYScale && !swapRightYScale)
                {
                    return YScaleSide.Right;
                }

                return YScaleSide.Left;
            }

            if (leftPosition == rightPosition)
            {
                if (swapLeftYScale && !swapRightYScale)
                {
                    return YScaleSide.Right;
                }

                return YScaleSide.Left;
            }

            if (leftPosition == rightPosition + 1 && !swapLeftYScale && swapRightYScale)
            {
                return YScaleSide.Left;
            }

            return YScaleSide.Right;
        }

        private void DetermineYScalesSideAndPosition()
        {
            // Axes are placed in list order and each checks only earlier ones, so earlier axes get
            // first claim on low positions unless a later one pushes them across.
            for (int ii = 0; ii < yScaleList.Count; ii++)
            {
                YScale yScale = yScaleList[ii];

                if (yScale.IsFixed)
                {
                    // Take the existing side
                    yScale.Position = GetYScalePosition(ii, yScale.Side, out int iiToSwapAxis);
                    // A fixed axis keeps its side but may still push an unfixed earlier axis to
                    // the other side.
                    if (iiToSwapAxis >= 0)
                    {
                        SwapYScale(iiToSwapAxis);
                    }
                }
                else
                {
                    // Work out the best side
                    var leftPosition = GetYScalePosition(ii, YScaleSide.Left, out var iiToSwapLeftAxis);
                    var rightPosition = GetYScalePosition(ii, YScaleSide.Right, out var iiToSwapRightAxis);

                    yScale.Side = DetermineBestSideForYScale(
                        leftPosition,
                        iiToSwapLeftAxis >= 0,
                        rightPosition,
                        iiToSwapRightAxis >= 0);

                    if (yScale.Side == YScaleSide.Left)
                    {
                        yScale.Position = leftPosition;
                        if (iiToSwapLeftAxis >= 0)
                        {
                            SwapYScale(iiToSwapLeftAxis);
                        }
                    }
                    else
                    {
                        yScale.Position = rightPosition;
                        if (iiToSwapRightAxis >= 0)
                        {
                            SwapYScale(iiToSwapRightAxis);
                        }
                    }
                }
            }
        }

        private bool DoesYScaleOverlapAnotherYScale(int yScaleIndex, YScaleSide side, int position, out int overlappedYScaleIndex)
        {
            YScale yScale = yScaleList[yScaleIndex];

            // Scans earlier axes nearest first; a clash needs the same side, the same position and
            // overlapping vertical extents, so axes with separate vertical spans can share a
            // position.
            for (int ii = yScaleIndex - 1; ii >= 0; ii--)
            {
                YScale overlappedYScale = yScaleList[ii];
                if (side == overlappedYScale.Side && position == overlappedYScale.Position)
                {
                    if (yScale.VerticalExtents.Overlaps(overlappedYScale.VerticalExtents))
                    {
                        overlappedYScaleIndex = ii;
                        return true;
                    }
                }
            }

            overlappedYScaleIndex = -1;
            return false;
        }

        private int GetYScalePosition(int yScaleIndex, YScaleSide side)
        {
            return GetYScalePosition(yScaleIndex, side, false, out _);
        }

        private int GetYScalePosition(int yScaleIndex, YScaleSide side, out int yScaleIndexToSwapAxis)
        {
            return GetYScalePosition(yScaleIndex, side, true, out yScaleIndexToSwapAxis);
        }

        private int GetYScalePosition(
            int yScaleIndex,
            YScaleSide side,
            bool checkIfCanSwapAxis,
            out int yScaleIndexToSwapAxis)
        {
            // Tries positions from 0 upward until no earlier axis clashes; each clash needs a
            // distinct earlier axis, so the search ends within that count.
            yScaleIndexToSwapAxis = -1;
            int position = 0;

            while (true)
            {
                if (!DoesYScaleOverlapAnotherYScale(yScaleIndex, side, position, out int overlappedYScaleIndex))
                {
                    return position;
                }

                // If the blocker is unfixed and would sit at this position or a shallower one on
                // the other side, this axis claims the position and reports the blocker for
                // swapping. Example: axis 2 is blocked on the left at 0 by unfixed axis 1; since
                // axis 1 would get right 0, axis 2 takes left 0 and axis 1 moves right.
                if (checkIfCanSwapAxis)
                {
                    YScale overlappedYScale = yScaleList[overlappedYScaleIndex];
                    if (!overlappedYScale.IsFixed)
                    {
                        // The blocker's position on the other side is found without swap checks
                        // and only against axes before it.
                        int swapPosition = GetYScalePosition(overlappedYScaleIndex, overlappedYScale.Side == YScaleSide.Left ? YScaleSide.Right : YScaleSide.Left);

                        if (swapPosition <= position)
                        {
                            yScaleIndexToSwapAxis = overlappedYScaleIndex;
                            return position;
                        }
                    }
                }

                position++;
            }
        }

        private void LayoutYScales(IBorderConfiguration border)
        {
            DetermineYScalesSideAndPosition();

            IBorderExtents yScaleExtents = CalculateYScalesOffsetAndWidth(out int maxLeftPosition, out int maxRightPosition);
            RegisterYScalesExtentWithBorder(border, yScaleExtents, maxLeftPosition, maxRightPosition);
        }

        [SuppressMessage("Maintainability", "CA1502:Avoid excessive complexity", Justification = "Inherited signature.")]
        private static void RegisterYScalesExtentWithBorder(IBorderConfiguration border, IBorderExtents yScaleExtents, int maxLeftPosition, int maxRightPosition)
        {
            // Each side's border cell gets the scratch extent plus the stacking gaps. Example: a
            // left extent of 80 with maxLeftPosition 2 gives 80 + 2 * 3 = 86 pixels. YScale.Draw
            // later reads these cells at index 0.
            int leftWidth = yScaleExtents.Left.Size + maxLeftPosition * YScale.InterYScaleSpacingInPixels;
            border.RegisterCell(BorderSide.Left, 0, leftWidth);

            int rightWidth = yScaleExtents.Right.Size + maxRightPosition * YScale.InterYScaleSpacingInPixels;
            border.RegisterCell(BorderSide.Right, 0, rightWidth);
        }

        private void SwapYScale(int yScaleIndex)
        {
            YScale yScale = yScaleList[yScaleIndex];

            // Flips the side and finds a position without further swap checks, so one swap never
            // starts another.
            yScale.Side = yScale.Side == YScaleSide.Left ? YScaleSide.Right : YScaleSide.Left;
            yScale.Position = GetYScalePosition(yScaleIndex, yScale.Side);
        }

        [SuppressMessage("Maintainability", "CA1502:Avoid excessive complexity", Justification = "Inherited signature.")]
        private void SyncYScalesToParameters(IGraphicsMeasurement measurement, IBorderExtents border, IGraphicsFont font)
        {
            IReadOnlyList<IParameter> parameterList = parameters.ParametersList;

            // Work out the best Y axis assignment
            var newYScaleList = new List<YScale>(parameterList.Count);

            // Parameters are visited last to first, which sets the order of the new list and so
            // the layout priority.
            for (int ii = parameterList.Count - 1; ii >= 0; ii--)
            {
                IParameter parameter = parameterList[ii];

                // Skip this parameter if it has invalid YScaleMode or is hidden
                if (parameter.Properties.YScaleMode == ParameterYScaleMode.Invalid || parameter.Properties.IsHidden)
                {
                    // Hidden or invalid parameters lose their id from every previous axis, which
                    // feeds the keep-old-list check below.
                    RemovePreviousYAxisParameters(parameter);
                    continue;
                }

                YScale newYScale = new YScale(parameter);
                // The lookup uses value equality, so an axis from the last update with the same
                // ranges and units is reused along with its Offset and ids.
                YScale? currentYScale = yScaleList.FirstOrDefault(y => y == newYScale);


                // Replace current Y axis if bigger range detected, this prevents overlapping axis
                if (currentYScale != null && newYScale.IsPrimary)
                {
                    // A primary parameter's fresh axis replaces the reused one; Remove also uses
                    // value equality, so an equal axis already in the new list is taken out.
                    currentYScale = newYScale;
                    if (newYScaleList.Contains(currentYScale))
                    {
                        newYScaleList.Remove(currentYScale);
                    }
                }

                YScale yScale = currentYScale ?? newYScale;

                // Add parameter to the current list
                yScale.ParametersGuids.Add(newYScale.ParametersGuids.First());

                // Contains is value based, so a parameter whose ranges and units match an axis
                // already added does not add another.
                if (!newYScaleList.Contains(yScale))
                {
                    // Remove previous parameter Guid in case they change Y axis
                    for (int ii1 = newYScaleList.Count, jj = 0; jj < ii1; jj++)
                    {
                        // Strips this axis's ids from the axes already added, so each parameter id
                        // ends up under one axis.
                        newYScaleList[jj].ParametersGuids.ExceptWith(yScale.ParametersGuids);
                    }

                    // Init re-measures the axis, and an axis with no usable ticks is dropped.
                    if (yScale.Init(measurement, border, font, parameter))
                    {
                        newYScaleList.Add(yScale);
                    }
                }
            }

            // Keep the YScale because all parameters have an empty YScaleSide
            // This would happen when YScalePosition is set to Center
            if (newYScaleList.Any() || yScaleList.All(y => y.ParametersGuids.Empty()))
            {
                // Otherwise the previous axes stay, so an update where no parameter yields an axis
                // does not clear axes that still hold parameter ids.
                yScaleList = newYScaleList;
            }
        }

        private void RemovePreviousYAxisParameters(IParameter parameter)
        {
            for (int ii = yScaleList.Count, jj = 0; jj < ii; jj++)
            {
                if (yScaleList[jj].ParametersGuids.Contains(parameter.Properties.ParameterInstanceId))
                {
                    yScaleList[jj].ParametersGuids.Remove(parameter.Properties.ParameterInstanceId);
                }
            }
        }

        public IReadOnlyList<int> GetYScalePositions()
        {
            // Flattens the tick Ys of all axes and drops duplicates, so a pixel shared by several
            // axes appears once.
            return yScaleList.SelectMany(a => a.TickYs).Distinct().ToArray();
        }
    }
}
