using System;
using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;

namespace ZenteRix.Api.Presentation.Extensions
{
    public static class AutoDataRefreshRatesHzExtensions
    {
        /// <summary>
        /// The time between refreshes at the rate.
        /// </summary>
        public static TimeSpan ConvertToTimeSpan(this AutoDataRefreshRatesHz rate)
        {
            return TimeSpan.FromSeconds(1.0 / (int)rate);
        }
    }
}
