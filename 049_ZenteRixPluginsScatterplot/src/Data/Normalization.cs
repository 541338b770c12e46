/*
 * Rescales numbers linearly from a source range into a target range as floats, -1 to 1 by default,
 * and turns a -1 to 1 value into a pixel position. Every rescaling member computes (v - srcMin) /
 * (srcMax - srcMin) * (dstMax - dstMin) + dstMin. Each one replaces a source span of zero or less
 * with 1, so a flat range yields v - srcMin instead of a division by zero.
 */
using System;
using System.Numerics;

namespace ZenteRix.Plugins.Scatterplot.Data
{
    public static class Normalization
    {
        #region Constants

        public const double NormalizeScaledDifference = 1;
        public const double NormalizeScaleMaximum = 1;
        public const double NormalizeScaleMinimum = -1;
        /// <summary>
        /// Width of the default target range: 1 - (-1) = 2.
        /// </summary>
        public const double NormalizeScaleRange = NormalizeScaleMaximum - NormalizeScaleMinimum;
        #endregion

        #region Public methods

        public static float[] Normalize(double[] data, double srcMinimum, double srcMaximum, double destMinimum = NormalizeScaleMinimum, double destMaximum = NormalizeScaleMaximum)
        {
            var result = new float[data.Length];

            var dstScaleFactor = destMaximum - destMinimum;
            var dstOffset = 0.0 - destMinimum;
            var srcScaleFactor = srcMaximum - srcMinimum;
            if (srcScaleFactor <= double.Epsilon)
            {
                srcScaleFactor = 1;
            }

            // Stored as a reciprocal so the loop multiplies; e.g. data 5 in 0..10 mapped to -1..1
            // gives (5 + 0) * 0.1 = 0.5, then 0.5 * 2 - 1 = 0.
            srcScaleFactor = 1.0 / srcScaleFactor;
            var srcOffset = 0.0 - srcMinimum;

            unsafe
            {
                // Both arrays are pinned so the loop can index through pointers; each element is
                // computed on its own, so walking from the end gives the same result as walking
                // from the start.
                fixed (double* pinnedData = data)
                {
                    fixed (float* pinnedResult = result)
                    {
                        for (var i = data.Length - 1; i >= 0; i--)
                        {
                            var normalized01 = (pinnedData[i] + srcOffset) * srcScaleFactor;
                            pinnedResult[i] = (float)((normalized01 * dstScaleFactor) - dstOffset);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The output is sized to data.Length but only the first length values are converted, so
        /// the rest stay 0; if length exceeds data.Length, nothing is written.
        /// </summary>
        public static float[] NormalizeToDeviceCoords(double[] data, int length, double minimum, double maximum,
            double normalizedMinimum, double normalizedMaximum)
        {
            var result = new float[data.Length];

            NormalizeToDeviceCoords(data, length, minimum, maximum, normalizedMinimum, normalizedMaximum, ref result);

            return result;
        }

        public static unsafe bool NormalizeToDeviceCoords(double[] data, int length, double minimum, double maximum,
            double normalizedMinimum, double normalizedMaximum, ref float[] result)
        {
            // Returns false before any write when there is no output array or it is shorter than
            // length.
            if (result is null || result.Length < length) return false;

            var srcOffset = 0.0 - minimum;
            var srcScaleFactor = maximum - minimum;
            if (srcScaleFactor <= double.Epsilon)
            {
                srcScaleFactor = 1;
            }

            var destOffset = 0.0 - normalizedMinimum;
            var destScaleFactor = normalizedMaximum - normalizedMinimum;
            fixed (double* pinnedData = data)
            {
                fixed (float* pinnedResult = result)
                {
                    for (var i = length - 1; i >= 0; i--)
                    {
                        // Same map as Normalize, dividing instead of multiplying by a reciprocal;
                        // e.g. 75 in 50..100 mapped to 0..1 gives 25 / 50 * 1 - 0 = 0.5.
                        pinnedResult[i] = (float)(((srcOffset + pinnedData[i]) / srcScaleFactor * destScaleFactor) -
                                                  destOffset);
                    }
                }
            }

            return true;
        }

        public static float NormalizeToDeviceCoords(double data, double minimum, double maximum, double normalizedMinimum, double normalizedMaximum)
        {
            var srcOffset = 0.0 - minimum;
            var srcScaleFactor = maximum - minimum;
            if (srcScaleFactor <= double.Epsilon)
            {
                srcScaleFactor = 1;
            }

            var destOffset = 0.0 - normalizedMinimum;
            var destScaleFactor = normalizedMaximum - normalizedMinimum;

            return (float)((srcOffset + data) / srcScaleFactor * destScaleFactor - destOffset);
        }

        /// <summary>
        /// Flips the sign so +1 maps to pixel 0 and -1 to screenSize, rounding up; e.g. 0.5 on a
        /// 600 pixel screen gives (1 - 0.5) / 2 * 600 = 150.
        /// </summary>
        public static float NormalizeToScreen(float value, float screenSize)
        {
            return (float)Math.Ceiling((1 + value * -1) / 2 * screenSize);
        }
        #endregion
    }
}
