/*
 * Collects border space requests from graphics items, keyed by side and position, and turns them
 * into a BorderExtents on demand. RegisterCell keeps the largest size asked for at each position
 * and the highest position used on each side. Any real change drops the cached extents, so the
 * next read of Extents recomputes them. CalculateExtents builds one BorderCell for every position
 * from 0 to the highest registered one and sums the sizes per side.
 */
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using System;
using System.Collections.Generic;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    internal sealed class BorderConfiguration : IBorderConfiguration
    {
        /// <summary>
        /// Cached layout. It is null until Extents is first read, and again after a registration
        /// changes a size or a maximum position.
        /// </summary>
        private IBorderExtents extents;

        // The other dictionaries could be simple integer arrays, but I'm protecting against
        // accessing by index when there is no value at and above what would be the maximum index.
        // I make up for this with O(1) lookups.
        private readonly Dictionary<int, int> bottom = new Dictionary<int, int>();
        private readonly Dictionary<int, int> left = new Dictionary<int, int>();
        private readonly Dictionary<int, int> right = new Dictionary<int, int>();
        private readonly Dictionary<int, int> top = new Dictionary<int, int>();

        /// <summary>
        /// -1 means nothing is registered on that side, so CalculateExtents makes a zero-length
        /// cell array and a size of 0.
        /// </summary>
        private int maxBottomPosition = -1;
        private int maxLeftPosition = -1;
        private int maxRightPosition = -1;
        private int maxTopPosition = -1;

        public BorderConfiguration(int displayWidth, int displayHeight)
        {
            DisplayWidth = displayWidth;
            DisplayHeight = displayHeight;
        }

        public int DisplayHeight { get; }

        public int DisplayWidth { get; }

        /// <summary>
        /// May be read before registration is finished: a later change clears the cache, and the
        /// next read rebuilds it.
        /// </summary>
        public IBorderExtents Extents => extents ?? (extents = CalculateExtents());

        public void RegisterCell(BorderSide side, int position, int size)
        {
            // Both checks run before any state changes, so a rejected call leaves the
            // configuration and cache untouched.
            if (position < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(position), "Must be >= 0");
            }

            if (size < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(size), "Must be >= 0");
            }

            switch (side)
            {
                case BorderSide.Left:
                    RegisterSide(left, position, size, ref maxLeftPosition);
                    break;

                case BorderSide.Top:
                    RegisterSide(top, position, size, ref maxTopPosition);
                    break;

                case BorderSide.Right:
                    RegisterSide(right, position, size, ref maxRightPosition);
                    break;

                case BorderSide.Bottom:
                    RegisterSide(bottom, position, size, ref maxBottomPosition);
                    break;

                default:
                    throw new InvalidOperationException("Unknown side specified");
            }
        }

        private IBorderExtents CalculateExtents()
        {
            // The array length is the highest position plus one. For example, bottom cells at
            // positions 0 and 1 give two cells.
            var leftCells = new BorderCell[maxLeftPosition + 1];
            int leftSize = CalculateSide(left, leftCells);

            var topCells = new BorderCell[maxTopPosition + 1];
            int topSize = CalculateSide(top, topCells);

            var rightCells = new BorderCell[maxRightPosition + 1];
            int rightSize = CalculateSide(right, rightCells);

            var bottomCells = new BorderCell[maxBottomPosition + 1];
            int bottomSize = CalculateSide(bottom, bottomCells);

            return new BorderExtents(DisplayWidth, DisplayHeight,
                leftCells, leftSize,
                topCells, topSize,
                rightCells, rightSize,
                bottomCells, bottomSize);
        }

        private static int CalculateSide(IDictionary<int, int> positionSizes, IList<BorderCell> cells)
        {
            int size = 0;
            int count = cells.Count;
            for (int index = 0; index < count; index++)
            {
                // For a position never registered, TryGetValue leaves cellSize at 0, so gaps
                // become zero-size cells. For example, left registrations {0:20, 2:15} give cells
                // of 20, 0 and 15 with a side total of 35.
                if (positionSizes.TryGetValue(index, out var cellSize))
                {
                    size += cellSize;
                }

                cells[index] = new BorderCell(cellSize);
            }

            return size;
        }

        private void RegisterSide(IDictionary<int, int> positionSizes, int position, int size, ref int maxPosition)
        {
            int destMaxPosition = maxPosition;

            int destSize = size;
            // For a new position, currentSize comes out as 0, and that value feeds the change
            // check below.
            if (!positionSizes.TryGetValue(position, out var currentSize))
            {
                positionSizes.Add(position, size);
            }
            else
            {
                // A repeat registration keeps the larger size. 12 then 20 stores 20, and 20 then
                // 12 also keeps 20.
                destSize = Math.Max(currentSize, destSize);
                positionSizes[position] = destSize;
            }

            maxPosition = Math.Max(maxPosition, position);

            // Did it change?
            if (destSize != currentSize || maxPosition != destMaxPosition)
            {
                // The cache survives a repeat registration that doesn't grow the size. It also
                // survives a new size-0 position that isn't a new maximum, because currentSize
                // already reads 0 there.
                extents = null;
            }
        }
    }
}
