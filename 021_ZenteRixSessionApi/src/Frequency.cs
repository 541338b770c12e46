using System;

namespace ZenteRixSessionApi
{
    /// <summary>
    /// Frequency class represents frequency and period interval for the channel data Points
    /// </summary>
    public sealed class Frequency
    {
        /// <summary>
        /// Factory method to create Frequency in hertz
        /// </summary>
        /// <param name="freq">frequency in hertz</param>
        /// <returns>Frequency instance of the specified frequency</returns>
        public static Frequency Hz(double freq)
        {
            // A non-positive rate gives interval 0 instead of throwing, unlike Interval(long).
            if (freq <= 0)
            {
                return new Frequency(0);
            }
            // The interval is truncated to whole nanoseconds. For example, 3 Hz gives 333333333
            // ns, and rates above 1e9 Hz truncate to 0.
            return new Frequency((long)(NanoSecInSecond / freq));
        }

        /// <summary>
        /// Factory method to create Frequency in Kilohertz
        /// </summary>
        /// <param name="freq">frequency in Kilohertz</param>
        /// <returns>Frequency instance of the specified frequency</returns>
        public static Frequency KHz(double freq)
        {
            if (freq <= 0)
            {
                return new Frequency(0);
            }
            // Example: 1 kHz gives 1000000 ns.
            return new Frequency((long)(NanoSecInMillisecond / freq));
        }

        /// <summary>
        /// Factory method to create Frequency in MegaHertz
        /// </summary>
        /// <param name="freq">frequency in MegaHertz</param>
        /// <returns>Frequency instance of the specified frequency</returns>
        public static Frequency MHz(double freq)
        {
            if (freq <= 0)
            {
                return new Frequency(0);
            }
            // Example: 2 MHz gives 500 ns.
            return new Frequency((long)(NanoSecInMicrosecond / freq));
        }

        /// <summary>
        /// Factory method to create Frequency in GigaHertz
        /// </summary>
        /// <param name="freq">frequency in GigaHertz</param>
        /// <returns>Frequency instance of the specified frequency</returns>
        public static Frequency GHz(double freq)
        {
            if (freq <= 0)
            {
                return new Frequency(0);
            }
            return new Frequency((long)(1.0 / freq));
        }

        /// <summary>
        /// Factory method to create Frequency in specific nanoseconds interval
        /// </summary>
        /// <param name="nanos">Interval in nanoseconds</param>
        /// <returns>Frequency instance of the specified interval</returns>
        /// <exception cref="System.ArgumentException">Nanoseconds (parameter) can not be zero or less.</exception>
        public static Frequency Interval(long nanos)
        {
            // Only this factory rejects non-positive input. The rate factories map it to interval
            // 0.
            if (nanos <= 0)
            {
                throw (new ArgumentException("timestamp can not be zero or negative.", "nanos"));
            }
            return new Frequency(nanos);
        }

        private const long NanoSecInSecond = 1000000000;
        private const long NanoSecInMillisecond = 1000000;
        private const long NanoSecInMicrosecond = 1000;
        // backing value to represent the value of this object. This is nothing but total nanoseconds in single interval.
        // e.g. if Frequency is 10Hz then it means there are 10 samples per sec so interval would be 1/10 = 0.1 sec.
        // which is nothing but 100000000 nanoseconds
        private readonly long interval;

        private Frequency(long interval)
        {
            this.interval = interval;
        }

        /// <summary>
        /// Method to convert frequency into nanoseconds
        /// </summary>
        /// <returns>Interval in nanoseconds</returns>
        public long Interval()
        {
            return interval;
        }

        /// <summary>
        /// Method to convert interval into hertz
        /// </summary>
        /// <returns>Hertz</returns>
        public double Hz()
        {
            // Double division means interval 0 gives Infinity rather than an exception. Example:
            // 100000000 ns gives 10 Hz.
            return 1.0*NanoSecInSecond/interval;
        }

        /// <summary>
        /// Method to convert interval into Kilohertz
        /// </summary>
        /// <returns>Kilohertz</returns>
        public double KHz()
        {
            return 1.0 * NanoSecInMillisecond / interval;
        }

        /// <summary>
        /// Method to convert interval into Megahertz
        /// </summary>
        /// <returns>Megahertz</returns>
        public double MHz()
        {
            return 1.0 * NanoSecInMicrosecond / interval;
        }

        /// <summary>
        /// Method to convert interval into gigahertz
        /// </summary>
        /// <returns>Gigahertz</returns>
        public double GHz()
        {
            return 1.0 / interval;
        }

        /// <summary>
        /// Equality compares only the truncated interval, so rates that truncate to the same
        /// nanosecond count are equal.
        /// </summary>
        private bool Equals(Frequency other)
        {
            return interval == other.interval;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is Frequency && Equals((Frequency)obj);
        }

        public override int GetHashCode()
        {
            return interval.GetHashCode();
        }

        public override string ToString()
        {
            return String.Format("{0}ns interval; {1}Hz", Interval(), Hz());
        }

    }
}
