namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Where one channel's value sits in a stored scalar data row: the channel, the byte offset in
    /// the row and the size of the value.
    /// </summary>
    public class ScalarDataCell
    {
        public ScalarDataCell(uint channelId, int offsetInRow, int sizeInBytes)
        {
            ChannelId = channelId;
            OffsetInRow = offsetInRow;
            SizeInBytes = sizeInBytes;
        }

        public uint ChannelId { get; }

        public int OffsetInRow { get; }

        public int SizeInBytes { get; }

        public override string ToString()
        {
            return $"Channel {ChannelId}, offset {OffsetInRow}, size {SizeInBytes}";
        }
    }
}
