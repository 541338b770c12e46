using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.Updates;
using PRIDETIX.SqlRace.Domain.Repositories.Filestream;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager
{
    /// <summary>
    /// Where one stored block of a channel lives: the filestream it is in, its data and deltas
    /// index entries, and the updates stored for it since.
    /// </summary>
    internal class ChannelDataStreamInfo
    {
        public ChannelDataStreamInfo(FileStreamInfo dataFileStreamInfo, FileStreamIndexEntry dataIndex, FileStreamIndexEntry deltasIndex, IList<UpdateStorageInfo> updatesStorageInfo)
        {
            DataFileStreamInfo = dataFileStreamInfo;
            DataIndex = dataIndex;
            DeltasIndex = deltasIndex;
            UpdatesStorageInfo = updatesStorageInfo ?? new List<UpdateStorageInfo>();
        }

        public FileStreamInfo DataFileStreamInfo { get; }

        public FileStreamIndexEntry DataIndex { get; }

        public FileStreamIndexEntry DeltasIndex { get; }

        public IList<UpdateStorageInfo> UpdatesStorageInfo { get; }

        /// <summary>
        /// Start of the block, from its data index entry.
        /// </summary>
        public long StartTimestamp => DataIndex.StartTimestamp;

        /// <summary>
        /// Stream info for a block not stored yet: no filestream, empty index entries that start and
        /// end at startTime, and no updates.
        /// </summary>
        public static ChannelDataStreamInfo CreateEmptyChannelDataStreamInfo(uint id, FileStreamIndexEntryType dataType, long startTime)
        {
            return new ChannelDataStreamInfo(
                null,
                new FileStreamIndexEntry(id, dataType, startTime, startTime, 0, 0, 0, null),
                new FileStreamIndexEntry(id, dataType, startTime, startTime, 0, 0, 0, null),
                new List<UpdateStorageInfo>());
        }
    }
}
