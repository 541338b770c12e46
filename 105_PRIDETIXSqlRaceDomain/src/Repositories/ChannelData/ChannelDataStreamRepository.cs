using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure;
using PRIDETIX.SqlRace.Domain.Infrastructure.Cache;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Infrastructure.Updates;
using PRIDETIX.SqlRace.Domain.Repositories.Filestream;
using PRIDETIX.SqlRace.Domain.Serialization;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Repositories.ChannelData
{
    /// <summary>
    /// Stores the slots of a session's channels in its filestreams. Each write of slots makes one
    /// channel data filestream: the data of each slot followed by its deltas, with the slots' data
    /// index entries in the filestream's index and an entry per slot for its deltas in the deltas
    /// index. A slot is read back from the filestream and place that its entries name.
    /// </summary>
    internal class ChannelDataStreamRepository : IChannelDataStreamRepository
    {
        private readonly ISessionContext sessionContext;
        private readonly FileStreamIndexEntrySerializer indexEntrySerializer = new FileStreamIndexEntrySerializer();
        private IFileStreamDal fileStreamDal;

        public ChannelDataStreamRepository(ISessionContext sessionContext)
        {
            this.sessionContext = sessionContext;
        }

        public FilestreamCounters FilestreamCounters { private get; set; }

        private IFileStreamDal FileStreamDal => fileStreamDal ??= DataAccessFactory.GetInstance<IFileStreamDal>(sessionContext);

        /// <summary>
        /// Reads a filestream written by CopyToStream (data, index, deltas index) into a new
        /// filestream of this session.
        /// </summary>
        public void CopyFromStream(Version filestreamDatabaseVersion, Stream stream, FilestreamDataType dataType, long dataLength, long dataIndexLength, long deltasIndexLength)
        {
            var data = ReadExactly(stream, dataLength);
            var dataIndex = ReadExactly(stream, dataIndexLength);
            var deltasIndex = ReadExactly(stream, deltasIndexLength);
            var fileStreamInfo = FileStreamDal.Insert(sessionContext.SessionId, dataIndex, data, dataType);
            FileStreamDal.UpdateFilestreamIndices(fileStreamInfo.Guid, dataIndex, deltasIndex);
        }

        /// <summary>
        /// Writes the filestream's data, then its index and deltas index, with the lengths the
        /// details give.
        /// </summary>
        public void CopyToStream(Stream stream, FilestreamDetails filestreamDetails)
        {
            var data = new byte[filestreamDetails.DataLength];
            if (data.Length > 0)
            {
                FileStreamDal.ReadData(filestreamDetails.FileStreamInfo, 0, data.Length, ref data, 0);
            }

            FileStreamDal.GetFilestreamIndices(filestreamDetails.FileStreamInfo.Guid, out var dataIndex, out var deltasIndex);
            stream.Write(data, 0, data.Length);
            stream.Write(dataIndex, 0, dataIndex.Length);
            stream.Write(deltasIndex, 0, deltasIndex.Length);
        }

        public void EndSession()
        {
            FileStreamDal.CloseConnection(sessionContext.SessionId);
        }

        /// <summary>
        /// The stored slots of the channel, keyed by their start time, each with its deltas and the
        /// updates stored for it.
        /// </summary>
        public Dictionary<long, ChannelDataStreamInfo> GetDataStreamInfosForChannel(uint channelId, ChannelDataSourceType channelDataSourceType)
        {
            var infos = new Dictionary<long, ChannelDataStreamInfo>();
            var details = GetFilestreamDetails();
            var updates = new List<UpdateStorageInfo>();
            foreach (var detail in details.Where(d => d.DataType == FilestreamDataType.ChannelDataUpdates))
            {
                FileStreamDal.GetFilestreamIndices(detail.FileStreamInfo.Guid, out var updateIndex, out _);
                updates.AddRange(ReadEntries(updateIndex)
                                 .Where(e => e.Id == channelId && (int)e.ChannelType == (int)channelDataSourceType)
                                 .Select(e => new UpdateStorageInfo(e, detail.FileStreamInfo)));
            }

            foreach (var detail in details.Where(d => d.DataType == FilestreamDataType.ChannelData))
            {
                FileStreamDal.GetFilestreamIndices(detail.FileStreamInfo.Guid, out var dataIndex, out var deltasIndex);
                var deltasEntries = ReadEntries(deltasIndex);
                foreach (var entry in ReadEntries(dataIndex).Where(e => e.Id == channelId && (int)e.ChannelType == (int)channelDataSourceType))
                {
                    var deltas = deltasEntries.FirstOrDefault(d => d.Id == entry.Id && d.StartTimestamp == entry.StartTimestamp);
                    var slotUpdates = updates.Where(u => u.FileStreamIndexEntry.StartTimestamp == entry.StartTimestamp).ToList();
                    infos[entry.StartTimestamp] = new ChannelDataStreamInfo(detail.FileStreamInfo, entry, deltas, slotUpdates);
                }
            }

            return infos;
        }

        public IList<FilestreamDetails> GetFilestreamDetails()
        {
            return FileStreamDal.GetFileStreamDetails(sessionContext.SessionId, sessionContext.SessionKey);
        }

        public FilestreamIndex GetIndexEntries(FileStreamInfo fileStreamInfo)
        {
            var index = new FilestreamIndex();
            ReadEntries(FileStreamDal.ReadIndex(fileStreamInfo.Guid)).ForEach(index.AddIndexEntry);
            return index;
        }

        public void PopulateSlot(IPartBase part)
        {
            var dataEntry = part.DataIndexEntry;
            var data = Read(part.DataFileStreamInfo, dataEntry.OffsetInFileStream, dataEntry.CompressedDataLength);
            var deltasEntry = part.DeltasIndexEntry ?? FindDeltasEntry(part.DataFileStreamInfo, dataEntry);
            var deltas = deltasEntry == null ? new byte[0] : Read(part.DataFileStreamInfo, deltasEntry.OffsetInFileStream, deltasEntry.CompressedDataLength);
            part.Populate(data, deltas);
            foreach (var update in part.UpdateStorageInfos ?? new List<UpdateStorageInfo>())
            {
                part.SetUpdates(Read(update.FileStreamInfo, update.FileStreamIndexEntry.OffsetInFileStream, update.FileStreamIndexEntry.CompressedDataLength));
            }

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
        /// Writes the slots that have data to serialize into one new channel data filestream.
        /// </summary>
        public void WriteSlots(IEnumerable<IPartBase> parts, PersistenceBuffers buffers)
        {
            if (sessionContext.IsReadonly)
            {
                return;
            }

            var dataEntries = new List<FileStreamIndexEntry>();
            var deltasEntries = new List<FileStreamIndexEntry>();
            var written = new List<IPartBase>();
            var version = new Version(sessionContext.ConnectionContext.DatabaseVersion);
            using (var writer = FileStreamDal.CreateSessionFilestreamWriter(sessionContext.SessionId, sessionContext.ConnectionString, FilestreamDataType.ChannelData, version, ChannelDataStorage.Blob))
            {
                foreach (var part in parts)
                {
                    buffers.PartData.Length = 0;
                    buffers.DeltasData.Length = 0;
                    if (!part.Serialize(buffers.PartData, buffers.DeltasData))
                    {
                        continue;
                    }

                    var dataPosition = writer.FileStreamPosition;
                    writer.FileStreamWrite(buffers.PartData.Data, 0, buffers.PartData.Length);
                    part.SetFilestreamPositionForData(dataPosition, buffers.PartData.Length);

                    var deltasPosition = writer.FileStreamPosition;
                    writer.FileStreamWrite(buffers.DeltasData.Data, 0, buffers.DeltasData.Length);
                    var entry = part.DataIndexEntry;
                    deltasEntries.Add(new FileStreamIndexEntry(entry.Id, entry.DataType, entry.StartTimestamp, entry.EndTimestamp,
                                                               buffers.DeltasData.Length, buffers.DeltasData.Length, deltasPosition, null));
                    dataEntries.Add(entry);
                    written.Add(part);
                }

                writer.Flush();
                if (written.Count == 0)
                {
                    return;
                }

                FileStreamDal.UpdateFilestreamIndices(writer.FileStreamInfo.Guid, WriteEntries(dataEntries), WriteEntries(deltasEntries));
                written.ForEach(p => p.SetDataFilestreamInfo(writer.FileStreamInfo));
            }
        }

        public void Dispose()
        {
            fileStreamDal?.Dispose();
        }

        private FileStreamIndexEntry FindDeltasEntry(FileStreamInfo fileStreamInfo, FileStreamIndexEntry dataEntry)
        {
            FileStreamDal.GetFilestreamIndices(fileStreamInfo.Guid, out _, out var deltasIndex);
            return ReadEntries(deltasIndex).FirstOrDefault(d => d.Id == dataEntry.Id && d.StartTimestamp == dataEntry.StartTimestamp);
        }

        private byte[] Read(FileStreamInfo fileStreamInfo, long offset, int length)
        {
            var data = new byte[length];
            if (length > 0)
            {
                FileStreamDal.ReadData(fileStreamInfo, offset, length, ref data, 0);
            }

            return data;
        }

        private List<FileStreamIndexEntry> ReadEntries(byte[] index)
        {
            var entries = new List<FileStreamIndexEntry>();
            using (var stream = new MemoryStream(index ?? new byte[0]))
            {
                while (stream.Position < stream.Length)
                {
                    entries.Add(indexEntrySerializer.Deserialize(stream));
                }
            }

            return entries;
        }

        private byte[] WriteEntries(IEnumerable<FileStreamIndexEntry> entries)
        {
            using (var stream = new MemoryStream())
            {
                foreach (var entry in entries)
                {
                    indexEntrySerializer.Serialize(entry, stream);
                }

                return stream.ToArray();
            }
        }

        private static byte[] ReadExactly(Stream stream, long length)
        {
            var data = new byte[length];
            var read = 0;
            while (read < length)
            {
                var count = stream.Read(data, read, (int)Math.Min(length - read, int.MaxValue));
                if (count == 0)
                {
                    throw new EndOfStreamException();
                }

                read += count;
            }

            return data;
        }
    }
}
