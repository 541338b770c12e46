namespace ZenteRix.Api.Data
{
    /// <summary>
    /// A time range (nanoseconds).
    /// </summary>
    public sealed class DataRange : IDataRange
    {
        public DataRange(long start, long end)
        {
            Start = start;
            End = end;
        }

        public long Start { get; }

        public long End { get; }

        public long Length => End - Start;
    }
}
