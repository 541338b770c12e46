/*
 * Writes and reads row-data segments in the session's filestream storage. Add packs each non-empty
 * segment's bytes into one buffer and builds an index entry per segment with its offset and
 * length. It stores buffer and index in a single filestream insert, then marks the segments
 * flushed. AddUpdates hands its work to the base class. Reading runs the other way: PopulatePart
 * loads a segment's main data from its index entry, reads and merges each stored update, then
 * marks the segment read from storage. Both write methods return at once for a read-only session.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Conditions.Filters.Base;
using PRIDETIX.SqlRace.Domain.Enumerators;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Infrastructure.SlowRow;
using PRIDETIX.SqlRace.Domain.Infrastructure.Updates;
using PRIDETIX.SqlRace.Domain.Interfaces;
using PRIDETIX.SqlRace.Domain.Repositories.Filestream;
using PRIDETIX.SqlRace.Domain.Serialization;

namespace PRIDETIX.SqlRace.Domain.Repositories.SlowRowData
{
    internal class RowDataRepository : DataRepositoryBase, IRowDataRepository
    {
        public RowDataRepository(SessionContext sessionContext)
        {
            SessionId = sessionContext.SessionId;
            IsReadonly = sessionContext.IsReadonly;
            // The filestream data-access object comes from the factory for this session context
            // and serves the reads and writes below.
            SetFilestreamDal(DataAccessFactory.GetInstance<IFilestreamDal>(sessionContext));
        }

        /// <summary>
        /// Not assigned in this class. Add and AddUpdates increment its counters after writing.
        /// </summary>
        public FilestreamCounters FilestreamCounters { get; set; }

        public bool IsReadonly { get; private set; }

        public int SessionId { get; set; }

        public void Add(IEnumerable<IRowDataSegment> rowDataParts)
        {
            if (IsReadonly)
            {
                return;
            }
            var indexEntries = new List<FileStreamIndexEntry>();
            // currentPosInParametersFileStream is the start offset of the segment being written;
            // currentPosInFileStream is the running end of the buffer.
            long currentPosInParametersFileStream = 0;
            var currentPosInFileStream = 0;
            var segments = rowDataParts.ToList();

            FilestreamInfo filestreamInfo;
            using (var dataStream = new MemoryStream())
            {
                foreach (var segment in segments)
                {
                    var rowData = segment.GetDataBytes();
                    // An empty segment gets no index entry and no SetDataIndexEntry call, but it
                    // is still marked flushed at the end if others were written.
                    if (rowData.Length == 0)
                    {
                        continue;
                    }

                    dataStream.Write(rowData, 0, rowData.Length);
                    
                    currentPosInFileStream += rowData.Length;

                    // The compressed and uncompressed lengths are both the raw byte count. For
                    // example, segments of 100 and 60 bytes get offsets 0 and 100 in a 160-byte
                    // buffer.
                    var entry = new FileStreamIndexEntry(
                        segment.Id,
                        ChannelDataSourceType.RowData,
                        segment.TimeRange.Value.StartTime,
                        segment.TimeRange.Value.EndTime,
                        rowData.Length,
                        rowData.Length,
                        currentPosInParametersFileStream);

                    segment.SetDataIndexEntry(entry);
                    indexEntries.Add(entry);
                    // The next segment starts where this one ended.
                    currentPosInParametersFileStream = currentPosInFileStream;
                }

                // If every segment was empty, nothing is inserted and no segment is marked
                // flushed.
                if (indexEntries.Count <= 0)
                {
                    return;
                }

                var serializer = new FileStreamIndexEntrySerializer();
                var indexSerialized = indexEntries.SerializeItems(serializer);
                // Index and data go in one insert, and the returned info is what each segment
                // records to find its bytes later.
                filestreamInfo = FilestreamDal.Insert(SessionId, indexSerialized, dataStream.ToArray(), FilestreamDataType.ChannelData);
            }

            // Runs after the stream is disposed, using the info captured inside the using block.
            segments.ForEach(x => x.MarkAsFlushed(filestreamInfo));
            FilestreamCounters.FilestreamRowDataAdded.Increment();
        }

        public void AddUpdates(IEnumerable<IRowDataSegment> rowDataParts)
        {
            if (IsReadonly)
            {
                return;
            }
            AddUpdates(SessionId, rowDataParts, ChannelDataSourceType.RowData);
            FilestreamCounters.FilestreamRowDataUpdatesAdded.Increment();
        }

        public void PopulateRowData(IRowDataStore rowDataStore)
        {
            foreach (var rowDataSegment in rowDataStore.GetRowDataSegmentsInStorage())
            {
                PopulatePart(rowDataSegment);
            }
        }

        public void PopulatePart(IRowDataSegment rowDataSegment)
        {
            PopulateRowDataPartData(rowDataSegment);
            // Populate receives the base bytes before any SetUpdates call, and the segment is
            // flagged as loaded only after both steps.
            PopulateRowDataPartUpdates(rowDataSegment);
            rowDataSegment.MarkAsReadFromStorage();
        }

        private void PopulateRowDataPartUpdates(IRowDataSegment segment)
        {
            // A segment with no recorded updates keeps only its base data, and MergeUpdates is not
            // called.
            if (segment.UpdateStorageInfos == null)
            {
                return;
            }

            foreach (var rowUpdate in segment.UpdateStorageInfos)
            {
                var dataLength = CalculateTotalLengthOfDataInBytes(segment, rowUpdate.FileStreamIndexEntry);
                var rowDataBytes = new byte[dataLength];
                // Reads dataLength bytes from the entry's offset. That is CompressedDataLength
                // plus 8 bytes per row, as computed below.
                FilestreamDal.ReadData(rowUpdate.FileStreamInfo, rowUpdate.FileStreamIndexEntry.OffsetInFileStream, dataLength, ref rowDataBytes, 0);
                segment.SetUpdates(rowDataBytes);
            }
            segment.MergeUpdates();
        }

        private void PopulateRowDataPartData(IRowDataSegment segment)
        {
            Debug.Assert(segment.DataIndexEntry != null, "Data index entry should not be null if the segment is being repopulated");
            // The main block is read using the length and offset from the index entry Add wrote.
            var dataBytes = new byte[segment.DataIndexEntry.CompressedDataLength];
            FilestreamDal.ReadData(segment.DataFileStreamInfo, segment.DataIndexEntry.OffsetInFileStream, segment.DataIndexEntry.CompressedDataLength, ref dataBytes, 0);
            segment.Populate(dataBytes);
        }

        private static int CalculateTotalLengthOfDataInBytes(IRowDataSegment rowDataSegment, FileStreamIndexEntry indexEntry)
        {
            const int timestampSizeInBytes = 8;

            // Row count is the stored length over the row size, then 8 bytes per row are added for
            // timestamps. For example, 240 bytes with 24-byte rows gives 10 rows and 320 bytes.
            // Integer division drops a partial row.
            var rows = indexEntry.CompressedDataLength / rowDataSegment.SizeInBytes;
            return rows * timestampSizeInBytes + indexEntry.CompressedDataLength;
        }
    }
}
