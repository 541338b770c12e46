namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    /// <summary>
    /// Applied to a byte array, it starts at the given offset and is of the given length.
    /// </summary>
    internal readonly struct DataRef
    {
        private readonly byte[] data;
        private readonly int offset;
        private readonly int length;

        public DataRef(byte[] data, int offset, int length)
        {
            this.data = data;
            this.offset = offset;
            this.length = length;
        }

        public byte[] Data => data;

        public int Length => length;
        public int OffsetIntoData => offset;
        /// <summary>
        /// Only the length is tested. Data may still be null when the length is positive.
        /// </summary>
        public bool ContainsData => length > 0;
    }
}
