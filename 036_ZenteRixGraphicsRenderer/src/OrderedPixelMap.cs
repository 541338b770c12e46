/*
 * Keeps a width-by-height grid of colours plus a doubly linked list of the pixels that have been
 * set, ordered by when each was last written. The list lives in two int arrays indexed by flat
 * pixel index (y*width+x), so no per-pixel objects are allocated. Writing a pixel through the
 * indexer unlinks it, if present, and appends it at the tail, so the order reflects the most
 * recent write. Traversal starts at firstPixelIndex and follows nextIndexes until
 * LastPixelSentinel. Two link values that differ mark a pixel as set, and zeroed link arrays mark
 * it as unset.
 */
using ZenteRix.Api.Core;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ZenteRix.Graphics.Renderer
{
    internal sealed class OrderedPixelMap : IPixelMap
    {

        #region Constants

        /// <summary>
        /// Stored as the previous link of the head pixel. lastPixelIndex also starts here, so a
        /// negative lastPixelIndex tells SetPixel the map is empty.
        /// </summary>
        private const int FirstPixelSentinel = -1;

        /// <summary>
        /// Stored as the next link of the tail pixel. firstPixelIndex starts here, so every loop
        /// that stops at this value runs zero times on an empty map. It differs from
        /// FirstPixelSentinel, so a lone pixel's links (-1, -2) still differ and IsPixelSet reports
        /// it as set.
        /// </summary>
        private const int LastPixelSentinel = -2;

        #endregion

        #region Fields

        private readonly int capacity;

        /// <summary>
        /// Indexed by flat pixel index, not by list position, so a pixel keeps its slot when it
        /// moves to the tail.
        /// </summary>
        private readonly AtlasColor[] colours;

        private readonly int height;

        /// <summary>
        /// Next link per flat index: a real index or LastPixelSentinel. A pixel that was never set
        /// has 0 here and in previousIndexes, and that equality is what IsPixelSet tests.
        /// </summary>
        private readonly int[] nextIndexes;

        private readonly int[] previousIndexes;

        private readonly int width;

        private int count;

        private int firstPixelIndex = LastPixelSentinel;

        private int lastPixelIndex = FirstPixelSentinel;

        #endregion

        #region Constructors

        public OrderedPixelMap(ClientDetails clientDetails)
            : this(clientDetails.PixelWidth, clientDetails.PixelHeight)
        {
        }

        public OrderedPixelMap(int width, int height)
        {
            this.width = width;
            this.height = height;
            // For example, 4 by 3 gives 12 slots, indexed 0 to 11.
            this.capacity = this.width*this.height;
            this.previousIndexes = new int[this.capacity];
            this.nextIndexes = new int[this.capacity];
            this.colours = new AtlasColor[this.capacity];
        }

        #endregion

        #region Properties

        /// <summary>
        /// Reading an unset pixel throws instead of returning a default colour. Writing always
        /// makes the pixel the list tail, even if only its colour changes.
        /// </summary>
        public AtlasColor this[int x, int y]
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                int index = this.CalculateIndex(x, y);
                if (!this.IsPixelSet(index))
                {
                    throw new InvalidOperationException("Pixel has never been set.");
                }
                return this.colours[index];
            }
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set
            {
                int index = this.CalculateIndex(x, y);
                this.SetPixel(index, value);
            }
        }

        public int Capacity => this.capacity;

        public int Count => this.count;

        /// <summary>
        /// Builds a new entity from the head index on each call. It returns null when
        /// firstPixelIndex is still the negative start value.
        /// </summary>
        public ColoredEntity<GraphicsPoint>? FirstPixel
        {
            get
            {
                if (this.firstPixelIndex < 0)
                {
                    return null;
                }
                return this.NewPixel(this.firstPixelIndex);
            }
        }

        public int FirstPixelIndex => this.firstPixelIndex;

        public int Height => this.height;

        public ColoredEntity<GraphicsPoint>? LastPixel
        {
            get
            {
                if (this.lastPixelIndex < 0)
                {
                    return null;
                }
                return this.NewPixel(this.lastPixelIndex);
            }
        }

        public int LastPixelIndex => this.lastPixelIndex;

        public int Width => this.width;

        #endregion

        #region Methods

        /// <summary>
        /// Zeroing both link arrays makes every prev/next pair equal again, so IsPixelSet is false
        /// everywhere. The head and tail must also go back to their sentinel start values for
        /// SetPixel's empty-map test to work.
        /// </summary>
        public void Clear()
        {
            Array.Clear(this.nextIndexes, 0, this.capacity);
            Array.Clear(this.previousIndexes, 0, this.capacity);
            Array.Clear(this.colours, 0, this.capacity);
            this.firstPixelIndex = LastPixelSentinel;
            this.lastPixelIndex = FirstPixelSentinel;
            this.count = 0;
        }

        public void ForEach(Action<int, int, AtlasColor> action)
        {
            int pixelIndex = this.firstPixelIndex;
            while (pixelIndex != LastPixelSentinel)
            {
                // Coordinates are recovered from the flat index, and the colour is read from that
                // same slot.
                this.CalculateXAndY(pixelIndex, out int x, out int y);
                action(x, y, this.colours[pixelIndex]);
                pixelIndex = this.nextIndexes[pixelIndex];
            }
        }

        /// <summary>
        /// Returns the next link so a caller can walk from FirstPixelIndex until it gets
        /// LastPixelSentinel. CalculateXAndY runs first, so an out-of-range index throws
        /// ArgumentOutOfRangeException before any array is read.
        /// </summary>
        public int GetPixelAndNextPixelIndex(int pixelIndex, out int x, out int y, out AtlasColor color)
        {
            this.CalculateXAndY(pixelIndex, out x, out y);
            if (!this.IsPixelSet(pixelIndex))
            {
                throw new InvalidOperationException("Pixel has never been set.");
            }
            color = this.colours[pixelIndex];
            return this.nextIndexes[pixelIndex];
        }

        public int GetPixelAndPreviousPixelIndex(int pixelIndex, out int x, out int y, out AtlasColor color)
        {
            this.CalculateXAndY(pixelIndex, out x, out y);
            if (!this.IsPixelSet(pixelIndex))
            {
                throw new InvalidOperationException("Pixel has never been set.");
            }
            color = this.colours[pixelIndex];
            // Returns FirstPixelSentinel for the head, so a backward walk starts at LastPixelIndex
            // and stops at -1.
            return this.previousIndexes[pixelIndex];
        }

        public ColoredEntity<GraphicsPoint>[] GetPixels()
        {
            // The list always holds exactly count pixels, so the array is filled with no gaps.
            ColoredEntity<GraphicsPoint>[] pixels = new ColoredEntity<GraphicsPoint>[this.Count];
            int index = 0;
            int pixelIndex = this.firstPixelIndex;
            while (pixelIndex != LastPixelSentinel)
            {
                pixels[index++] = this.NewPixel(pixelIndex);
                pixelIndex = this.nextIndexes[pixelIndex];
            }
            return pixels;
        }

        public ColoredEntity<GraphicsPoint>? NextPixel(ColoredEntity<GraphicsPoint> pixel)
        {
            // Only the coordinates of the argument are used. The colour returned for the neighbour
            // is read from this map.
            int index = this.CalculateIndex(pixel.Entity.X, pixel.Entity.Y);
            if (!this.IsPixelSet(index))
            {
                throw new InvalidOperationException("Pixel has never been set.");
            }
            int next = this.nextIndexes[index];
            if (next == LastPixelSentinel)
            {
                return null;
            }
            return this.NewPixel(next);
        }

        public IEnumerable<ColoredEntity<GraphicsPoint>> Pixels()
        {
            // Runs lazily, so links are read as they stand at each step of the enumeration.
            int pixelIndex = this.firstPixelIndex;
            while (pixelIndex != LastPixelSentinel)
            {
                yield return this.NewPixel(pixelIndex);
                pixelIndex = this.nextIndexes[pixelIndex];
            }
        }

        public ColoredEntity<GraphicsPoint>? PreviousPixel(ColoredEntity<GraphicsPoint> pixel)
        {
            int index = this.CalculateIndex(pixel.Entity.X, pixel.Entity.Y);
            if (!this.IsPixelSet(index))
            {
                throw new InvalidOperationException("Pixel has never been set.");
            }
            int previous = this.previousIndexes[index];
            if (previous == FirstPixelSentinel)
            {
                return null;
            }
            return this.NewPixel(previous);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private int CalculateIndex(int x, int y)
        {
            if (x < 0 || x >= this.width)
            {
                throw new ArgumentOutOfRangeException(nameof(x), x, $"Expected 0<x<{this.width}");
            }
            if (y < 0 || y >= this.height)
            {
                throw new ArgumentOutOfRangeException(nameof(y), y, $"Expected 0<y<{this.height}");
            }
            // Row-major, for example width 4 with (x 1, y 2) gives 2*4+1 = 9.
            return (y*this.width) + x;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void CalculateXAndY(int pixelIndex, out int x, out int y)
        {
            if (pixelIndex < 0 || pixelIndex >= this.capacity)
            {
                throw new ArgumentOutOfRangeException(nameof(pixelIndex), pixelIndex, $"Expected 0<pixelIndex<{this.capacity}");
            }
            // The inverse of CalculateIndex: 9 with width 4 gives x 9%4 = 1 and y 9/4 = 2.
            x = pixelIndex%this.width;
            y = pixelIndex/this.width;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private bool IsPixelSet(int pixelIndex)
        {
            // A linked pixel's two links are either two distinct nodes or a node and a sentinel,
            // and the sentinels differ from each other, so they are never equal. Unset slots hold
            // 0 in both arrays.
            return this.previousIndexes[pixelIndex]!=this.nextIndexes[pixelIndex];
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private ColoredEntity<GraphicsPoint> NewPixel(int pixelIndex)
        {
            this.CalculateXAndY(pixelIndex,out int x,out int y);
            return new ColoredEntity<GraphicsPoint>(new GraphicsPoint(x,y),this.colours[pixelIndex]);
        }

        private void SetPixel(int pixelIndex, AtlasColor color)
        {
            // if this is the first pixel
            if (this.lastPixelIndex < 0)
            {
                // The map is empty, so the pixel becomes both head and tail with sentinel links on
                // each side, and count restarts at 1.
                this.firstPixelIndex = pixelIndex;
                this.lastPixelIndex = pixelIndex;
                this.count = 1;

                this.previousIndexes[pixelIndex] = FirstPixelSentinel;
                this.nextIndexes[pixelIndex] = LastPixelSentinel;
                this.colours[pixelIndex] = color;

                return;
            }

            // if the pixel hasn't changed since it was last set
            if (this.lastPixelIndex == pixelIndex)
            {
                // The pixel is already the tail, so only its colour changes. Returning here also
                // guarantees that any previously set pixel below has a real next index.
                this.colours[pixelIndex] = color;
                return;
            }

            // Read before anything is overwritten, because these links are needed to unlink the
            // pixel from its current position.
            int pixelPreviousPixelIndex = this.previousIndexes[pixelIndex];
            int pixelNextPixelIndex = this.nextIndexes[pixelIndex];

            // was the pixel set before?
            bool wasPixelSet = pixelPreviousPixelIndex != pixelNextPixelIndex;

            // if the pixel was previously set then we need to adjust its links
            if (wasPixelSet)
            {
                // it's the first pixel?
                if (this.firstPixelIndex == pixelIndex)
                {
                    // The pixel is set and is not the tail, so its next index is a real pixel that
                    // can safely become the new head.
                    this.firstPixelIndex = pixelNextPixelIndex;
                    this.previousIndexes[pixelNextPixelIndex] = FirstPixelSentinel;
                }
                else
                {
                    // the before pixel needs to point to the next pixel
                    this.nextIndexes[pixelPreviousPixelIndex] = pixelNextPixelIndex;

                    // the next pixel needs to point to the previous pixel
                    this.previousIndexes[pixelNextPixelIndex] = pixelPreviousPixelIndex;
                }
                // Taken together with the increment at the end, moving an existing pixel leaves
                // count unchanged.
                this.count--;
            }

            // the last pixel is now this pixel
            this.previousIndexes[pixelIndex] = this.lastPixelIndex;
            // Example: the list is 0→5→7 and pixel 5 is written. It is unlinked (next[0]=7,
            // prev[7]=0), then appended (prev[5]=7, next[5]=-2, next[7]=5), leaving 0→7→5.
            this.nextIndexes[pixelIndex] = LastPixelSentinel;
            this.colours[pixelIndex] = color;

            // the last pixel set needs to point to this pixel
            this.nextIndexes[this.lastPixelIndex] = pixelIndex;

            // remember this is the last pixel
            this.lastPixelIndex = pixelIndex;

            this.count++;
        }

        #endregion
    }
}
