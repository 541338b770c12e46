/*
 * Turns successive pixel positions along a line into on or off states from a LineStyle dash
 * sequence, with each sequence entry spanning lineWidth pixels. Init must run first, because it
 * sets the sequence and the pattern length that the other methods read. For a width of 1,
 * IsPixelVisible returns each pixel's state directly. For wider lines it returns false and records
 * visible runs as point pairs in Dashes, for the caller to draw thick.
 */
using System.Collections.Generic;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;

namespace ZenteRix.Graphics.Renderer.Bitmap
{
    internal sealed class LineStyleDrawHelper
    {
        #region Fields

        private GraphicsPoint? dashStart;
        private GraphicsPoint lastPosition;
        private int lineStyleWidth;
        private int lineWidth;
        /// <summary>
        /// Half the line width, rounded down; for width 5 this is 2.
        /// </summary>
        private int maximumToSkip;
        private bool pixelState;
        private IReadOnlyList<bool> sequence;
        private int toSkip;
        private int xOffset;
        private int yOffset;

        #endregion

        #region Public Properties

        /// <summary>
        /// Only Init clears this. Reset keeps the recorded dashes.
        /// </summary>
        public IGraphicsPolyline Dashes { get; } = new GraphicsPolyline();

        #endregion

        #region Public Methods

        public void Init(LineStyle style, int width = 1)
        {
            lineWidth = width;
            // Total pixel length of one pattern cycle. For a style of Length 4 and width 3 this is
            // 12, so offsets run from 0 to 11 and offset / lineWidth picks entries 0 to 3.
            lineStyleWidth = style.Length * lineWidth;
            maximumToSkip = lineWidth / 2;
            sequence = style.Sequence;
            Dashes.Clear();
            Reset(style.Offset);
        }

        /// <summary>
        /// Convert the pixel position to a dash pattern pixel state.
        /// </summary>
        public bool IsPixelVisible(int x, int y)
        {
            // An empty sequence means a solid line. Every pixel is visible, and no offsets or
            // dashes change.
            if (sequence.Count == 0)
            {
                return true;
            }

            var position = new GraphicsPoint(x, y);
            // A repeat of the previous pixel returns false and does not advance the pattern.
            if (position == lastPosition)
            {
                return false;
            }

            // A step that keeps the same x is read with the vertical counter, and any other step
            // with the horizontal one.
            var offset = x == lastPosition.X ? yOffset / lineWidth : xOffset / lineWidth;
            var state = sequence[offset];

            if (toSkip == 0 || !state)
            {
                if (state)
                {
                    toSkip = maximumToSkip;
                }
                else
                {
                    toSkip = 0;
                }

                pixelState = state;
            }
            else
            {
                toSkip--;
            }

            // A step that changes x advances xOffset and copies it into yOffset, so a later
            // vertical run continues from the horizontal count. A same-x step advances only
            // yOffset.
            if (x != lastPosition.X)
            {
                xOffset = (xOffset + 1) % lineStyleWidth;
                yOffset = xOffset;
            }
            else
            {
                yOffset = (yOffset + 1) % lineStyleWidth;
            }

            lastPosition = position;

            if (lineWidth == 1)
            {
                return pixelState;
            }

            if (pixelState)
            {
                // The first visible pixel of a run records a zero-length pair. Each later visible
                // pixel records a pair from the previous point to itself, and an invisible pixel
                // ends the run.
                if (!dashStart.HasValue)
                {
                    dashStart = new GraphicsPoint(x, y);
                    Dashes.Add(dashStart.Value, dashStart.Value);
                }
                else
                {
                    var position2 = new GraphicsPoint(x, y);
                    Dashes.Add(dashStart.Value, position2);
                    dashStart = position2;
                }
            }
            else
            {
                dashStart = null;
            }

            return false;
        }

        /// <summary>
        /// Reset the state of this instance.
        /// </summary>
        public void Reset(int lineStyleOffset = 0)
        {
            // Offsets of zero or less start at 0, and positive ones wrap by the cycle length. With
            // a cycle of 12, an offset of 14 starts at 2.
            var position = lineStyleOffset <= 0 ? 0 : lineStyleOffset % lineStyleWidth;

            xOffset = position;
            yOffset = position;
            // This sentinel keeps the first real pixel from matching as a repeat.
            lastPosition = new GraphicsPoint(int.MaxValue, int.MaxValue);
            toSkip = 0;
            pixelState = false;
            dashStart = null;
        }

        #endregion
    }
}
