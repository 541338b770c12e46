namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Where one channel's value sits in a row of row data: the channel, the byte offset in the row
    /// and the size of the value.
    /// </summary>
    public class RowDataCell
    {
        public RowDataCell(uint channelId, int offsetInRow, int sizeInBytes, bool inMemory = false)
        {
            ChannelId = channelId;
            OffsetInRow = offsetInRow;
            SizeInBytes = sizeInBytes;
            InMemory = inMemory;
        }

        public uint ChannelId { get; }

        public int OffsetInRow { get; }

        public int SizeInBytes { get; }

        /// <summary>
        /// Whether the channel's data is kept in memory only.
        /// </summary>
        public bool InMemory { get; }

        public override string ToString()
        {
            return $"Channel {ChannelId}, offset {OffsetInRow}, size {SizeInBytes}";
        }
    }
}
