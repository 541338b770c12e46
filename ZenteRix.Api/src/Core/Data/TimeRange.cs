namespace ZenteRix.Api.Core.Data
{
    /// <summary>
    /// A time range (ns).
    /// </summary>
    public sealed class TimeRange
    {
        public TimeRange(long start, long end)
        {
            Start = start;
            End = end;
        }

        public long Start { get; }

        public long End { get; }

        /// <summary>
        /// End minus start (ns).
        /// </summary>
        public long Length => End - Start;
    }
}
