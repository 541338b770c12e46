namespace PRIDETIX.SqlRace.Common.Extensions
{
    using System;
    using System.Diagnostics;

    public static class NanosecondExtensions
    {
        /// <summary>
        ///     The maximum number of whole years that can be expressed as nanoseconds with a 64-bit precision.
        /// </summary>
        public const int MaximumNanosecondYear = 292;

        public const long NanosecondsPerMillisecond = 1_000_000;

        public const long NanosecondsPerSecond = 1_000_000_000;

        public const double NanosecondsPerSecondAsDouble = 1_000_000_000.0;

        public const long NanosecondsPerTick = 100;

        public static long ElapsedNanoseconds(this Stopwatch stopwatch)
        {
            return stopwatch.Elapsed.Ticks * NanosecondsPerTick;
        }

        /// <summary>
        /// The int is widened to long before multiplying, so large millisecond counts do not
        /// overflow int.
        /// </summary>
        public static long MillisecondsToNanoseconds(this int milliseconds)
        {
            return milliseconds * NanosecondsPerMillisecond;
        }

        public static long SecondsToNanoseconds(this int seconds)
        {
            return seconds * NanosecondsPerSecond;
        }

        public static DateTime ToDateTime(this long nanoseconds)
        {
            // Integer division drops anything below one tick, e.g. 1,234 ns becomes 12 ticks,
            // which is 1,200 ns.
            return new DateTime(nanoseconds / NanosecondsPerTick);
        }

        public static long ToNanoseconds(this DateTime time)
        {
            return time.Ticks * NanosecondsPerTick;
        }

        public static long ToNanoseconds(this TimeSpan time)
        {
            return time.Ticks * NanosecondsPerTick;
        }

        public static TimeSpan ToTimeSpan(this long time)
        {
            return new TimeSpan(time / NanosecondsPerTick);
        }

        /// <summary>
        /// The double is truncated toward zero before formatting, so fractions of a nanosecond are
        /// dropped.
        /// </summary>
        public static string ToTimeString(this double nanoseconds, short millisecondFractionalCount)
        {
            return ToTimeString((long) nanoseconds, millisecondFractionalCount);
        }

        /// <summary>
        /// This uses sustained long division using shift to avoid costly division and modulus operations - performing this demonstrates a marked
        /// Reduction in the time taken to complete the calculation.
        ///
        /// The multiplier to zero out the top 17 bits (effectively performing a modulus) is 9773437, this makes use of scaled integers to 
        /// simulate division for each magnitude.
        /// </summary>
        public static string ToTimeString(this long nanoseconds, short millisecondFractionalCount = 3)
        {
            // Eight characters for "hh:mm:ss", plus a '.' and one character per fractional digit
            // when any are requested.
            var buff = millisecondFractionalCount > 0 ? new char[8 + millisecondFractionalCount + 1] : new char[8 + millisecondFractionalCount];
            unsafe
            {
                fixed (char* p = &buff[0])
                {
                    // Only the time of day is formatted; taking whole milliseconds modulo
                    // 86,400,000 discards whole days.
                    var n = (int) (nanoseconds / NanosecondsPerMillisecond % 86400000L);

                    // <summary>
                    // hh:mm:ss.SSS
                    var hours = (int) ((Math.BigMul(n >> 7, 9773437) >> 38));
                    n -= 3600000 * hours;

                    var mins = (int) (Math.BigMul(n >> 5, 2290650) >> 32);
                    n -= 60000 * mins;

                    var secs = (n >> 3) * 67109 >> 23;
                    n -= 1000 * secs;

                    // hh
                    var tmp = hours * 13 >> 7;
                    *p = (char) (tmp + '0');
                    *(p + 1) = (char) (hours - 10 * tmp + '0');
                    *(p + 2) = ':';

                    // mm
                    tmp = mins * 13 >> 7;
                    *(p + 3) = (char) (tmp + '0');
                    *(p + 4) = (char) (mins - 10 * tmp + '0');
                    *(p + 5) = ':';

                    // ss
                    tmp = secs * 13 >> 7;
                    *(p + 6) = (char) (tmp + '0');
                    *(p + 7) = (char) (secs - 10 * tmp + '0');

                    // </summary>
                    if (millisecondFractionalCount < 1)
                    {
                        return new string(buff);
                    }

                    *(p + 8) = '.';

                    // <summary>
                    // S+ 
                    var rem = (int) (nanoseconds % NanosecondsPerMillisecond);

                    // S1
                    tmp = n * 41 >> 12;
                    *(p + 9) = (char) (tmp + '0');

                    n -= 100 * tmp;

                    if (millisecondFractionalCount < 2)
                    {
                        return new string(buff);
                    }

                    // S2
                    tmp = n * 205 >> 11;
                    *(p + 10) = (char) (tmp + '0');
                    n -= 10 * tmp;

                    if (millisecondFractionalCount < 3)
                    {
                        return new string(buff);
                    }

                    // S3
                    *(p + 11) = (char) (n + '0');

                    if (millisecondFractionalCount < 4)
                    {
                        return new string(buff);
                    }

                    // S4
                    tmp = (int) ((rem * 5369L) >>> 29);
                    *(p + 12) = (char) (tmp + '0');
                    rem -= 100000 * tmp;

                    if (millisecondFractionalCount < 5)
                    {
                        return new string(buff);
                    }

                    // S5
                    tmp = (rem * 6711) >> 26;
                    *(p + 13) = (char) (tmp + '0');
                    rem -= 10000 * tmp;

                    if (millisecondFractionalCount < 6)
                    {
                        return new string(buff);
                    }

                    // S6
                    tmp = (rem * 8389) >> 23;
                    *(p + 14) = (char) (tmp + '0');
                    rem -= 1000 * tmp;

                    if (millisecondFractionalCount < 7)
                    {
                        return new string(buff);
                    }

                    // S7
                    tmp = (rem * 5243) >> 19;
                    *(p + 15) = (char) (tmp + '0');
                    rem -= 100 * tmp;

                    if (millisecondFractionalCount < 8)
                    {
                        return new string(buff);
                    }

                    // S8
                    tmp = (rem * 3277) >> 15;
                    *(p + 16) = (char) (tmp + '0');
                    rem -= 10 * tmp;

                    if (millisecondFractionalCount < 9)
                    {
                        return new string(buff);
                    }

                    // S9
                    tmp = rem;
                    *(p + 17) = (char) (tmp + '0');
                }
            }

            return new string(buff);
        }

        /// <summary>
        ///     Rounds up the given <see cref="timestamp" /> to the nearest <see cref="interval" />.
        /// </summary>
        /// <param name="timestamp">Timestamp to round with unit of time being nanoseconds</param>
        /// <param name="interval">Interval to which to round up to</param>
        /// <example>
        ///     long result = 380.RoundUp(100);
        ///     result will be '400'
        /// </example>
        public static long RoundUpToNearestInterval(this long timestamp, long interval)
        {
            // Expects a positive interval and a non-negative timestamp; an interval of zero throws
            // DivideByZeroException. Values already on the interval are returned unchanged.
            if (timestamp % interval != 0) timestamp = (timestamp + interval) - (timestamp % interval);

            return timestamp;
        }

        /// <summary>
        ///     Rounds down the given <see cref="timestamp" /> to the nearest <see cref="interval" />.
        /// </summary>
        /// <param name="timestamp">Timestamp to round with unit of time being nanoseconds</param>
        /// <param name="interval">Interval to which to round down to</param>
        /// <example>
        ///     long result = 380.RoundDown(100);
        ///     result will be '300'
        /// </example>
        public static long RoundDownToNearestInterval(this long timestamp, long interval)
        {
            // The remainder takes the timestamp's sign, so negative timestamps move toward zero,
            // e.g. -380 with 100 gives -300.
            return timestamp - (timestamp % interval);
        }
    }
}
