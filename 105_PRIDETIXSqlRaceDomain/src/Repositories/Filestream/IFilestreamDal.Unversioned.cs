/*
 * Stores and reads filestream data for a session: blobs go in either as raw index and data bytes
 * or as a serialized item collection with its first and last timestamps, and come back as items or
 * byte ranges read from an offset. Per-channel data and deltas indices are read and updated by
 * filestream Guid. Instances are IDisposable, so whoever creates one must dispose it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Serialization;

namespace PRIDETIX.SqlRace.Domain.Repositories.Filestream
{
    internal interface IFilestreamDal : IDisposable
    {
        void GetChannelFilestreamIndices(Guid fileStreamGuid, out byte[] dataIndex, out byte[] deltasIndex);
        IList<FilestreamInfo> GetFileStreamInfo(int sessionId, FilestreamDataType dataType);
        FilestreamInfo Insert(int sessionId, byte[] index, byte[] data, FilestreamDataType dataType);
        FilestreamInfo Insert<T>(int sessionId, long firstTimestamp, long lastTimestamp, ICollection<T> items, 
            ISerializer<T> itemSerializer, FilestreamDataType dataType);
        List<T> ReadData<T>(FilestreamInfo fileStreamInfo, long offsetInFileStream, ISerializer<T> serializer);
        /// <summary>
        /// Reads numberOfBytesToRead bytes into targetData from offsetIntoTargetData; since
        /// targetData is passed by ref, the implementation may hand back a different array.
        /// </summary>
        void ReadData(FilestreamInfo fileStreamInfo, long offsetInFileStream, int numberOfBytesToRead, ref byte[] targetData,
                      int offsetIntoTargetData);
        byte[] ReadIndex(Guid fileStreamGuid);
        void UpdateChannelIndices(Guid fileStreamGuid, byte[] dataIndex, byte[] deltasIndex);
        FilestreamInfo CreateEmptyFilestream(int sessionId, FilestreamDataType dataType);
        IList<FilestreamDetails> GetFileStreamDetails(int sessionId);
        void CopyToStream(Stream stream, FilestreamDetails filestreamDetails);
    }
}
