namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    /// <summary>
    /// A sample rate in hertz and the interval between its samples in nanoseconds, which channels are created with.
    /// </summary>
    public sealed class Frequency
    {
        private const double NanosecondsInSecond = 1e9;

        private readonly double hertz;

        public Frequency(double hertz)
        {
            this.hertz = hertz;
        }

        /// <summary>
        /// The interval in whole nanoseconds; 0 for a rate that is not positive.
        /// </summary>
        public long ToInterval()
        {
            return hertz <= 0 ? 0 : (long)(NanosecondsInSecond / hertz);
        }
    }
}
