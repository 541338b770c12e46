/*
 * Extension conversions between generic x-axis values and nano-units scaled by
 * NanosecondsPerSecond. Converting to long truncates, so a round trip can lose a fraction.
 */
using System;

namespace ZenteRix.Plugins.WaveformDisplay.Models.XAxis
{
    internal static class GenericXAxisNanoValueHelper
    {
        internal static long ToGenericXAxisNanoValue(this double genericXAxisValue)
        {
            return (long)(genericXAxisValue * Convert.ToDouble(Constants.NanosecondsPerSecond));
        }

        internal static double ToGenericXAxisValue(this long nanoValue)
        {
            return nanoValue / Convert.ToDouble(Constants.NanosecondsPerSecond);
        }
    }
}
