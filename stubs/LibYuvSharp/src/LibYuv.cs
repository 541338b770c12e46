// Stand-in for LibYuvSharp's LibYuv (libyuv bindings): the two ARGB routines 077 calls, in managed code.
using System;

namespace Lennox.LibYuvSharp
{
    /// <summary>
    /// ARGB buffers are 4 bytes a pixel, rows <c>stride</c> bytes apart. Like libyuv, a call returns
    /// 0 when done and -1 when its arguments are unusable.
    /// </summary>
    public static unsafe class LibYuv
    {
        private const int BytesPerPixel = 4;

        /// <summary>
        /// Fills the width x height rectangle at (dstX, dstY) with the 32-bit value.
        /// </summary>
        public static int ARGBRect(byte* dstArgb, int dstStride, int dstX, int dstY, int width, int height, uint value)
        {
            if (dstArgb == null || width <= 0 || height <= 0 || dstX < 0 || dstY < 0)
            {
                return -1;
            }

            for (int y = 0; y < height; y++)
            {
                uint* row = (uint*)(dstArgb + ((dstY + y) * (long)dstStride)) + dstX;
                for (int x = 0; x < width; x++)
                {
                    row[x] = value;
                }
            }

            return 0;
        }

        /// <summary>
        /// Scales the source image to the destination size. With Box filtering each destination
        /// pixel averages, channel by channel, the source pixels of the box it maps to (at least one).
        /// </summary>
        public static int ARGBScale(byte* srcArgb, int srcStride, int srcWidth, int srcHeight,
                                    byte* dstArgb, int dstStride, int dstWidth, int dstHeight,
                                    FilterMode filtering)
        {
            if (srcArgb == null || dstArgb == null || srcWidth <= 0 || srcHeight <= 0 || dstWidth <= 0 || dstHeight <= 0)
            {
                return -1;
            }

            for (int dy = 0; dy < dstHeight; dy++)
            {
                int sy0 = (int)((long)dy * srcHeight / dstHeight);
                int sy1 = Math.Max(sy0 + 1, (int)((long)(dy + 1) * srcHeight / dstHeight));
                byte* dstRow = dstArgb + (dy * (long)dstStride);

                for (int dx = 0; dx < dstWidth; dx++)
                {
                    int sx0 = (int)((long)dx * srcWidth / dstWidth);
                    int sx1 = Math.Max(sx0 + 1, (int)((long)(dx + 1) * srcWidth / dstWidth));

                    long b = 0, g = 0, r = 0, a = 0;
                    for (int sy = sy0; sy < sy1; sy++)
                    {
                        byte* srcPixel = srcArgb + (sy * (long)srcStride) + (sx0 * BytesPerPixel);
                        for (int sx = sx0; sx < sx1; sx++, srcPixel += BytesPerPixel)
                        {
                            b += srcPixel[0];
                            g += srcPixel[1];
                            r += srcPixel[2];
                            a += srcPixel[3];
                        }
                    }

                    long count = (long)(sx1 - sx0) * (sy1 - sy0);
                    byte* dstPixel = dstRow + (dx * BytesPerPixel);
                    dstPixel[0] = (byte)(b / count);
                    dstPixel[1] = (byte)(g / count);
                    dstPixel[2] = (byte)(r / count);
                    dstPixel[3] = (byte)(a / count);
                }
            }

            return 0;
        }
    }
}
