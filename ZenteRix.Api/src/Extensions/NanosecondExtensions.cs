using System;

namespace ZenteRix.Api.Extensions
{
    public static class NanosecondExtensions
    {
        /// <summary>
        /// The date and time as nanoseconds (100 ns ticks since 0001-01-01).
        /// </summary>
        public static long ToNanoseconds(DateTime dateTime)
        {
            return dateTime.Ticks * 100;
        }
    }
}
