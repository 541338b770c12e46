/*
 * Declares a session-specific, disposable repository that moves channel data between streams and
 * storage. It copies data in, given lengths for the data and two indexes, and copies data out per
 * FilestreamDetails. It also queries stream info and index entries, and populates or writes parts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PRIDETIX.SqlRace.Domain.Infrastructure;
using PRIDETIX.SqlRace.Domain.Repositories.Filestream;
using PRIDETIX.SqlRace.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;
using PRIDETIX.SqlRace.Domain.Repositories.ChannelData;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.ChannelData
{
    internal interface IChannelDataStreamRepository : ISessionSpecific, IDisposable
    {
        /// <summary>
        /// This is a write-only property, so the counters are supplied from outside and cannot be
        /// read back through this interface.
        /// </summary>
        FilestreamCounters FilestreamCounters { set; }
        void CopyFromStream(Version filestreamDatabaseVersion, Stream stream, FilestreamDataType dataType, long dataLength, long dataIndexLength, long deltasIndexLength);
        void CopyToStream(Stream stream, FilestreamDetails filestreamDetails);

        void EndSession(); 
        Dictionary<long, ChannelDataStreamInfo> GetDataStreamInfosForChannel(uint channelId, ChannelDataSourceType channelDataSourceType);
        IList<FilestreamDetails> GetFilestreamDetails();
        FilestreamIndex GetIndexEntries(FileStreamInfo fileStreamInfo);

        void PopulateSlot(IPartBase part);
        void PopulateSlots(IReadOnlyCollection<IPartBase> parts);
        void WriteSlots(IEnumerable<IPartBase> parts, PersistenceBuffers buffers);
    }
}
