using PRIDETIX.SqlRace.Domain.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager
{
    /// <summary>
    /// Locates one block of an entity's data inside a file stream: which entity and kind of data it
    /// holds, the time range it covers, its length before and after compression, its offset in the
    /// stream and, where known, how many samples it holds.
    /// </summary>
    internal class FileStreamIndexEntry
    {
        /// <summary>
        /// Size of one entry in the fixed layout without a sample count: 4+4+8+8+4+4+8 bytes.
        /// </summary>
        public const int IndexEntrySizeInBytes = 40;

        public FileStreamIndexEntry(uint id, FileStreamIndexEntryType dataType, long startTimestamp, long endTimestamp,
            int dataLength, int compressedDataLength, long offsetInFileStream, long? sampleCount)
        {
            Id = id;
            DataType = dataType;
            StartTimestamp = startTimestamp;
            EndTimestamp = endTimestamp;
            DataLength = dataLength;
            CompressedDataLength = compressedDataLength;
            OffsetInFileStream = offsetInFileStream;
            SampleCount = sampleCount;
        }

        /// <summary>
        /// The channel source kinds share their numbers with the index entry types, so both name
        /// the same stored value.
        /// </summary>
        public FileStreamIndexEntry(uint id, ChannelDataSourceType channelType, long startTimestamp, long endTimestamp,
            int dataLength, int compressedDataLength, long offsetInFileStream)
            : this(id, (FileStreamIndexEntryType)(int)channelType, startTimestamp, endTimestamp, dataLength, compressedDataLength, offsetInFileStream, null)
        {
        }

        public uint Id { get; }

        public FileStreamIndexEntryType DataType { get; }

        public ChannelDataSourceType ChannelType => (ChannelDataSourceType)(int)DataType;

        public long StartTimestamp { get; set; }

        public long EndTimestamp { get; set; }

        /// <summary>
        /// Length of the data before compression.
        /// </summary>
        public int DataLength { get; private set; }

        /// <summary>
        /// Length of the data as stored in the file stream.
        /// </summary>
        public int CompressedDataLength { get; private set; }

        public long OffsetInFileStream { get; private set; }

        public long? SampleCount { get; set; }

        /// <summary>
        /// Records where the data was written and how long it is before and after compression.
        /// </summary>
        public void SetFilestreamDetails(long offsetInFileStream, int dataLength, int compressedDataLength)
        {
            OffsetInFileStream = offsetInFileStream;
            DataLength = dataLength;
            CompressedDataLength = compressedDataLength;
        }
    }
}
