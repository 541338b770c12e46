/*
 * Fixes the display layout: the outer display area, the band each border side takes, the trace
 * area left between the bands, and the rectangle of every border cell. The constructor computes
 * everything, writing each cell's Extents into the BorderCell objects it is handed. GetCell then
 * returns those cells by side and position to items that draw into the border.
 */
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using System.Collections.Generic;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    internal sealed class BorderExtents : IBorderExtents
    {
        private readonly IReadOnlyList<BorderCell> bottomCells;
        private readonly IReadOnlyList<BorderCell> leftCells;
        private readonly IReadOnlyList<BorderCell> rightCells;
        private readonly IReadOnlyList<BorderCell> topCells;

        public BorderExtents(int displayAreaWidth, int displayAreaHeight,
            IReadOnlyList<BorderCell> leftCells, int leftSize,
            IReadOnlyList<BorderCell> topCells, int topSize,
            IReadOnlyList<BorderCell> rightCells, int rightSize,
            IReadOnlyList<BorderCell> bottomCells, int bottomSize)
        {
            // The area grows to fit the borders instead of letting them overlap. Width 100 with
            // left 60 and right 50 gives 110: Left spans 0 to 60 and Right spans 60 to 110,
            // leaving a trace area of zero width.
            int decisiveWidth = leftSize + rightSize;
            if (displayAreaWidth > decisiveWidth)
            {
                decisiveWidth = displayAreaWidth;
            }

            int decisiveHeight = topSize + bottomSize;
            if (displayAreaHeight > decisiveHeight)
            {
                decisiveHeight = displayAreaHeight;
            }

            DisplayArea = new GraphicsRectangle(GraphicsPoint.Origin,
                new GraphicsSize(decisiveWidth, decisiveHeight));

            this.leftCells = leftCells;
            // Left and Top bands start at 0. Right and Bottom bands end at the computed width and
            // height.
            Left = new GraphicsInterval(0, leftSize);

            this.topCells = topCells;
            Top = new GraphicsInterval(0, topSize);

            this.rightCells = rightCells;
            Right = new GraphicsInterval(decisiveWidth - rightSize, decisiveWidth);

            this.bottomCells = bottomCells;
            Bottom = new GraphicsInterval(decisiveHeight - bottomSize, decisiveHeight);

            // The trace area is the space between the inner edges of the four bands.
            TraceArea = new GraphicsRectangle(Left.End, Top.End, Right.Start, Bottom.Start);

            // Must run after TraceArea is set, since every cell is measured outward from the trace
            // area's edges.
            CalculatePositionLocations(BorderSide.Left, this.leftCells, TraceArea);
            CalculatePositionLocations(BorderSide.Top, this.topCells, TraceArea);
            CalculatePositionLocations(BorderSide.Right, this.rightCells, TraceArea);
            CalculatePositionLocations(BorderSide.Bottom, this.bottomCells, TraceArea);
        }

        public GraphicsInterval Bottom { get; }

        public GraphicsRectangle DisplayArea { get; }

        public GraphicsInterval Left { get; }

        public GraphicsInterval Right { get; }

        public GraphicsInterval Top { get; }

        public GraphicsRectangle TraceArea { get; }

        public IBorderCell GetCell(BorderSide side, int position)
        {
            switch (side)
            {
                case BorderSide.Left:
                    // The position must lie within the side's cell list. Cells exist for every
                    // index up to the highest registered one, including zero-size gaps.
                    return leftCells[position];

                case BorderSide.Top:
                    return topCells[position];

                case BorderSide.Right:
                    return rightCells[position];

                case BorderSide.Bottom:
                    return bottomCells[position];

                default:
                    throw new System.InvalidOperationException("Unknown side specified");
            }
        }

        private static void CalculatePositionLocations(BorderSide side, IReadOnlyList<BorderCell> cells, GraphicsRectangle traceArea)
        {
            // The multiplier only records direction: Left and Top step toward smaller coordinates,
            // Right and Bottom toward larger ones.
            int multiplier = 0;
            int traversal = 0;
            switch (side)
            {
                case BorderSide.Left:
                    multiplier = -1;
                    traversal = traceArea.Left;
                    break;

                case BorderSide.Top:
                    multiplier = -1;
                    traversal = traceArea.Top;
                    break;

                case BorderSide.Right:
                    multiplier = 1;
                    traversal = traceArea.Right;
                    break;

                case BorderSide.Bottom:
                    traversal = traceArea.Bottom;
                    multiplier = 1;
                    break;
            }

            int count = cells.Count;
            for (int index = 0; index < count; index++)
            {
                var cell = cells[index];
                // On Left and Top the step comes before placing a cell, so the cell ends at the
                // previous edge; on Right and Bottom it comes after, so the cell starts there. For
                // trace left 30 and left cells of sizes 10 and 20, cell 0 spans 20 to 30 and cell
                // 1 spans 0 to 20. Position 0 is always the cell nearest the trace area.
                if (multiplier < 0)
                {
                    traversal -= cell.Size;
                }

                switch (side)
                {
                    case BorderSide.Left:
                    case BorderSide.Right:
                        // Side cells span only the trace area's height, and top and bottom cells
                        // only its width, so no cell covers a corner.
                        cell.Extents = new GraphicsRectangle(traversal, traceArea.Top, traversal + cell.Size, traceArea.Bottom);
                        break;

                    case BorderSide.Top:
                    case BorderSide.Bottom:
                        cell.Extents = new GraphicsRectangle(traceArea.Left, traversal, traceArea.Right, traversal + cell.Size);
                        break;
                }

                if (multiplier > 0)
                {
                    traversal += cell.Size;
                }
            }
        }
    }
}
