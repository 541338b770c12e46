namespace PRIDETIX.SqlRace.Domain.Infrastructure
{
    /// <summary>
    /// "Is there a genuine gap?" predicate for raw-sample resamplers.
    /// A gap is any empty span exceeding two sampling intervals, so normal short
    /// jitter is never voided.
    /// </summary>
    internal static class MissingDataRule
    {
        /// <summary>
        /// True when an empty span between two raw samples is a genuine gap, i.e.
        /// strictly longer than <paramref name="interval"/> × 2.
        /// </summary>
        public static bool IsMissing(long interval, long emptySpan)
        {
            // Strictly greater, so a span of exactly twice the interval is jitter. Example:
            // interval 10, span 20 is not missing, span 21 is. A large interval can overflow the
            // doubling.
            return emptySpan > interval * 2L;
        }

        /// <summary>
        /// The empty span between two successive raw-sample timestamps:
        /// (later - earlier) - 2.
        /// </summary>
        public static long EmptySpanBetween(long earlierSample, long laterSample)
        {
            // Subtracts two from the raw difference; samples 100 and 130 give a span of 28.
            // Adjacent timestamps give a negative span.
            return (laterSample - earlierSample) - 2L;
        }
    }
}
