using System;
using System.Collections.Generic;
using System.IO;
using PRIDETIX.SqlRace.Domain.Infrastructure;
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Repositories.Filestream;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Repositories.ChannelData
{
    /// <summary>
    /// Channel data stream repository of a session with no stored channel data (a mounted
    /// session's in-memory rows): no streams are found, parts have nothing to read, and writing
    /// parts keeps them in memory only.
    /// </summary>
    internal sealed class DummyChannelDataStreamRepository : IChannelDataStreamRepository
    {
        public FilestreamCounters FilestreamCounters { private get; set; }

        public void CopyFromStream(Version filestreamDatabaseVersion, Stream stream, FilestreamDataType dataType, long dataLength, long dataIndexLength, long deltasIndexLength)
        {
            throw new NotSupportedException("A session without stored channel data takes no filestreams.");
        }

        public void CopyToStream(Stream stream, FilestreamDetails filestreamDetails)
        {
            throw new NotSupportedException("A session without stored channel data has no filestreams.");
        }

        public void EndSession()
        {
            FilestreamCounters = null;
        }

        public Dictionary<long, ChannelDataStreamInfo> GetDataStreamInfosForChannel(uint channelId, ChannelDataSourceType channelDataSourceType)
        {
            return new Dictionary<long, ChannelDataStreamInfo>();
        }

        public IList<FilestreamDetails> GetFilestreamDetails()
        {
            return new List<FilestreamDetails>();
        }

        public FilestreamIndex GetIndexEntries(FileStreamInfo fileStreamInfo)
        {
            return new FilestreamIndex();
        }

        /// <summary>
        /// Nothing is stored, so the part is taken as read with what it holds.
        /// </summary>
        public void PopulateSlot(IPartBase part)
        {
            part.MarkAsReadFromStorage();
        }

        public void PopulateSlots(IReadOnlyCollection<IPartBase> parts)
        {
            foreach (var part in parts)
            {
                PopulateSlot(part);
            }
        }

        /// <summary>
        /// Nothing is written: the parts stay in memory with their data.
        /// </summary>
        public void WriteSlots(IEnumerable<IPartBase> parts, PersistenceBuffers buffers)
        {
            foreach (var part in parts)
            {
                part.Dirty = false;
            }
        }

        public void Dispose()
        {
            FilestreamCounters = null;
        }
    }
}
