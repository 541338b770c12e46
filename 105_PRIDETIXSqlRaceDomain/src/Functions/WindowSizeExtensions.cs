using System;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal static class WindowSizeExtensions
    {
        /// <summary>
        /// A window size given by a script as a double: truncated toward zero, NaN and negatives
        /// give 0, and values past int.MaxValue give int.MaxValue.
        /// </summary>
        public static int SafeConvertToWindowSize(this double windowSize)
        {
            if (double.IsNaN(windowSize) || windowSize <= 0)
            {
                return 0;
            }

            return windowSize >= int.MaxValue ? int.MaxValue : (int)Math.Truncate(windowSize);
        }
    }
}
