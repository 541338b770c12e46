namespace ZenteRix.Api.Data
{
    /// <summary>
    /// A time range (nanoseconds).
    /// </summary>
    public sealed class DataRange : IDataRange
    {
        /// <summary>
        /// SampleCount is 0 with this constructor, so SampleInterval is 0.
        /// </summary>
        public DataRange(long start, long end)
        {
            Start = start;
            End = end;
        }

        public DataRange(long start, long end, int sampleCount)
            : this(start, end)
        {
            SampleCount = sampleCount;
        }

        public long Start { get; }

        public long End { get; }

        public long Length => End - Start;

        public int SampleCount { get; }

        /// <summary>
        /// Integer division truncates. For example, 0 to 1000 with 11 samples gives 100. Fewer than
        /// two samples gives 0.
        /// </summary>
        public long SampleInterval => SampleCount > 1 ? Length / (SampleCount - 1) : 0;
    }
}
