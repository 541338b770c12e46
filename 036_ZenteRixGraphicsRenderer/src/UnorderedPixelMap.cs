/*
 * Stores set pixels densely in the order they were first written. A width-by-height grid maps each
 * coordinate to a one-based slot number, with 0 meaning unset. Parallel arrays hold each slot's
 * flat index (y*Width+x) and its colour. Writing an existing pixel again only replaces its colour,
 * so order never changes after a pixel's first write. Neighbours are found by moving one slot up
 * or down, and the same sentinel values are returned at either end of the sequence.
 */
using ZenteRix.Api.Core;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ZenteRix.Graphics.Renderer
{
    internal sealed class UnorderedPixelMap : IPixelMap
    {

        #region Constants

        /// <summary>
        /// Returned when stepping before slot 0, and by LastPixelIndex on an empty map.
        /// </summary>
        private const int FirstPixelSentinel = -1;

        private const int LastPixelSentinel = -2;

        #endregion

        #region Fields

        /// <summary>
        /// Indexed by slot, not by flat pixel index.
        /// </summary>
        private readonly AtlasColor[] colours;

        /// <summary>
        /// Maps each slot to the flat index y*Width+x of the pixel stored there. Slots at or above
        /// count are ignored.
        /// </summary>
        private readonly int[] pixelIndexes;

        /// <summary>
        /// Indexed [x, y] and holds slot+1, so the zeroed default means never set.
        /// </summary>
        private readonly int[,] pixels;

        private int count;

        #endregion

        #region Constructors

        public UnorderedPixelMap(ClientDetails clientDetails)
            : this(clientDetails.PixelWidth, clientDetails.PixelHeight)
        {
        }

        public UnorderedPixelMap(int width, int height)
        {
            this.Width = width;
            this.Height = height;
            // Both slot arrays are sized for every pixel, so count can never outgrow them.
            this.colours = new AtlasColor[this.Width*this.Height];
            this.pixelIndexes = new int[this.Width*this.Height];
            this.pixels = new int[this.Width,this.Height];
        }

        #endregion

        #region Properties

        public AtlasColor this[int x, int y]
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                if (x<0||x>=this.Width)
                {
                    throw new ArgumentOutOfRangeException(nameof(x),x,$"Expected 0<x<{this.Width}");
                }

                if (y<0||y>=this.Height)
                {
                    throw new ArgumentOutOfRangeException(nameof(y),y,$"Expected 0<y<{this.Height}");
                }

                // This is the idiom used by every lookup below. The stored value is compared with
                // 0 and then decremented, turning the one-based value into a slot. For example, a
                // stored 3 gives slot 2.
                int index = this.pixels[x,y];
                if (index--==0)
                {
                    throw new InvalidOperationException("Pixel has never been set.");
                }
                return this.colours[index];
            }
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            set
            {
                if (x<0||x>=this.Width)
                {
                    throw new ArgumentOutOfRangeException(nameof(x),x,$"Expected 0<x<{this.Width}");
                }

                if (y<0||y>=this.Height)
                {
                    throw new ArgumentOutOfRangeException(nameof(y),y,$"Expected 0<y<{this.Height}");
                }

                int index = this.pixels[x,y];
                if (index--==0)
                {
                    // First write: the next free slot is claimed, and slot+1 is recorded in the
                    // grid. For example, on an empty map with width 4, writing (1, 2) sets count
                    // to 1, pixels[1,2] to 1 and pixelIndexes[0] to 9.
                    index = this.count++;
                    this.pixels[x,y] = index+1;
                    this.pixelIndexes[index] = (y*this.Width)+x;
                }

                this.colours[index] = value;
            }
        }

        /// <summary>
        /// Equals Width*Height, the number of slots.
        /// </summary>
        public int Capacity => this.colours.Length;

        public int Count => this.count;

        public ColoredEntity<GraphicsPoint>? FirstPixel
        {
            get
            {
                if (this.count==0)
                {
                    return null;
                }
                // Slot 0 holds the first pixel ever written since the last Clear.
                int pixelIndex = this.pixelIndexes[0];
                int x = pixelIndex%this.Width;
                int y = pixelIndex/this.Width;
                return new ColoredEntity<GraphicsPoint>(new GraphicsPoint(x,y),this.colours[0]);
            }
        }

        /// <summary>
        /// Returns a flat pixel index, not a slot, matching what GetPixelAndNextPixelIndex expects.
        /// </summary>
        public int FirstPixelIndex => this.count==0?LastPixelSentinel:this.pixelIndexes[0];

        public int Height { get; }

        public ColoredEntity<GraphicsPoint>? LastPixel
        {
            get
            {
                if (this.count==0)
                {
                    return null;
                }
                int index = this.count-1;
                int pixelIndex = this.pixelIndexes[index];
                int x = pixelIndex%this.Width;
                int y = pixelIndex/this.Width;
                return new ColoredEntity<GraphicsPoint>(new GraphicsPoint(x,y),this.colours[index]);
            }
        }

        public int LastPixelIndex => this.count==0?FirstPixelSentinel:this.pixelIndexes[this.count-1];

        public int Width { get; }


        #endregion

        #region Methods

        public void Clear()
        {
            // Zeroing the grid and count is enough. Stale slot data stays in the other arrays but
            // is unreachable, because slots are rewritten as they are reused.
            Array.Clear(this.pixels,0,this.pixels.Length);
            this.count = 0;
        }

        public void ForEach(Action<int, int, AtlasColor> action)
        {
            for (int i = 0;i<this.count;i++)
            {
                int pixelIndex = this.pixelIndexes[i];
                int x = pixelIndex%this.Width;
                int y = pixelIndex/this.Width;
                AtlasColor color = this.colours[i];
                action(x,y,color);
            }
        }

        public int GetPixelAndNextPixelIndex(int pixelIndex, out int x, out int y, out AtlasColor color)
        {
            // Coordinates are derived before validation. With width 4 and height 3, index 12 gives
            // y 3 and -1 gives x -1, and both throw below.
            x = pixelIndex%this.Width;
            y = pixelIndex/this.Width;
            if (x<0||x>=this.Width)
            {
                throw new ArgumentOutOfRangeException("x",x,$"Expected 0<x<{this.Width}");
            }

            if (y<0||y>=this.Height)
            {
                throw new ArgumentOutOfRangeException("y",y,$"Expected 0<y<{this.Height}");
            }

            int index = this.pixels[x,y];
            if (index--==0)
            {
                throw new InvalidOperationException("Pixel has never been set.");
            }

            color = this.colours[index];

            // After the earlier decrement, incrementing restores the stored one-based value, which
            // is exactly the next slot. Reaching count means this pixel is the last one.
            if (++index>=this.count)
            {
                return LastPixelSentinel;
            }
            return this.pixelIndexes[index];
        }

        public int GetPixelAndPreviousPixelIndex(int pixelIndex, out int x, out int y, out AtlasColor color)
        {
            x = pixelIndex%this.Width;
            y = pixelIndex/this.Width;
            if (x<0||x>=this.Width)
            {
                throw new ArgumentOutOfRangeException("x",x,$"Expected 0<x<{this.Width}");
            }

            if (y<0||y>=this.Height)
            {
                throw new ArgumentOutOfRangeException("y",y,$"Expected 0<y<{this.Height}");
            }

            int index = this.pixels[x,y];
            if (index--==0)
            {
                throw new InvalidOperationException("Pixel has never been set.");
            }

            color = this.colours[index];
            // Stepping below slot 0 means this was the first pixel written.
            if (--index<0)
            {
                return FirstPixelSentinel;
            }
            return this.pixelIndexes[index];
        }

        public ColoredEntity<GraphicsPoint>[] GetPixels()
        {
            // Materialises the lazy Pixels sequence in slot order.
            return this.Pixels().ToArray();
        }

        public ColoredEntity<GraphicsPoint>? NextPixel(ColoredEntity<GraphicsPoint> pixel)
        {
            if (pixel.Entity.X<0||pixel.Entity.X>=this.Width)
            {
                throw new ArgumentOutOfRangeException(nameof(pixel.Entity.X),pixel.Entity.X,$"Expected 0<x<{this.Width}");
            }

            if (pixel.Entity.Y<0||pixel.Entity.Y>=this.Height)
            {
                throw new ArgumentOutOfRangeException(nameof(pixel.Entity.Y),pixel.Entity.Y,$"Expected 0<y<{this.Height}");
            }

            int index = this.pixels[pixel.Entity.X,pixel.Entity.Y];
            if (index--==0)
            {
                throw new InvalidOperationException("Pixel has never been set.");
            }

            // The next slot is the next pixel in first-write order. Its colour comes from the map,
            // not from the argument.
            if (++index>=this.count)
            {
                return null;
            }
            int pixelIndex = this.pixelIndexes[index];
            int x = pixelIndex%this.Width;
            int y = pixelIndex/this.Width;
            return new ColoredEntity<GraphicsPoint>(new GraphicsPoint(x,y),this.colours[index]);
        }

        public IEnumerable<ColoredEntity<GraphicsPoint>> Pixels()
        {
            // Enumerates slots 0 to count-1 lazily, so a write made during enumeration that adds a
            // pixel extends the sequence.
            for (int i = 0;i<this.count;i++)
            {
                int pixelIndex = this.pixelIndexes[i];
                int x = pixelIndex%this.Width;
                int y = pixelIndex/this.Width;
                yield return new ColoredEntity<GraphicsPoint>(new GraphicsPoint(x,y),this.colours[i]);
            }
        }

        public ColoredEntity<GraphicsPoint>? PreviousPixel(ColoredEntity<GraphicsPoint> pixel)
        {
            if (pixel.Entity.X<0||pixel.Entity.X>=this.Width)
            {
                throw new ArgumentOutOfRangeException(nameof(pixel.Entity.X),pixel.Entity.X,$"Expected 0<x<{this.Width}");
            }

            if (pixel.Entity.Y<0||pixel.Entity.Y>=this.Height)
            {
                throw new ArgumentOutOfRangeException(nameof(pixel.Entity.Y),pixel.Entity.Y,$"Expected 0<y<{this.Height}");
            }

            int index = this.pixels[pixel.Entity.X,pixel.Entity.Y];
            if (index--==0)
            {
                throw new InvalidOperationException("Pixel has never been set.");
            }

            // Slot -1 means the argument is the first pixel.
            if (--index<0)
            {
                return null;
            }
            int pixelIndex = this.pixelIndexes[index];
            int x = pixelIndex%this.Width;
            int y = pixelIndex/this.Width;
            return new ColoredEntity<GraphicsPoint>(new GraphicsPoint(x,y),this.colours[index]);
        }

        #endregion
    }
}
