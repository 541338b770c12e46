using System;
using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;

namespace ZenteRix.Api.Presentation.Extensions
{
    /// <summary>
    /// Working with the display property options.
    /// </summary>
    public static class DisplayPropertyOptionsExtensions
    {
        /// <summary>
        /// The time between refreshes at the rate.
        /// </summary>
        public static TimeSpan ConvertToTimeSpan(this AutoDataRefreshRatesHz rate)
        {
            return TimeSpan.FromSeconds(1.0 / (int)rate);
        }

        /// <summary>
        /// The faster of the two rates.
        /// </summary>
        public static AutoDataRefreshRatesHz Max(this AutoDataRefreshRatesHz rate, AutoDataRefreshRatesHz other)
        {
            return (int)rate >= (int)other ? rate : other;
        }
    }
}
