/*
 * Defines filestream storage for sessions. IFileStreamDal opens and closes a per-session
 * connection, inserts data with its index, reads data and indices by filestream guid, and hands
 * out writers and IFileStreamResource objects. FilestreamDataType tags what a filestream holds.
 * AccessMode chooses read or write when a resource is opened. IFileStreamResource wraps one open
 * filestream: it reads and writes raw bytes, reads and writes items through serializers, copies to
 * another stream and flushes.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.Cache;
using PRIDETIX.SqlRace.Domain.Serialization;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Repositories.Filestream
{
    internal enum FilestreamDataType
    {
        ChannelData,
        EventData,
        EventUpdates,
        ChannelDataUpdates,
        CanData
    }

    internal interface IFileStreamDal
    {
        void InitializeConnection(int sessionId);
        void CloseConnection(int sessionId);

        /// <summary>
        /// Returns two separate index blobs through out parameters, one for the data and one for
        /// the deltas. UpdateFilestreamIndices writes the same pair back.
        /// </summary>
        void GetFilestreamIndices(Guid fileStreamGuid, out byte[] dataIndex, out byte[] deltasIndex);
        FileStreamInfo Insert(int sessionId, byte[] index, byte[] data, FilestreamDataType dataType);
        List<T> ReadData<T>(FileStreamInfo fileStreamInfo, long offsetInFileStream, ISerializer<T> serializer);

        /// <summary>
        /// Copies numberOfBytesToRead bytes, starting at offsetInFileStream, into targetData from
        /// offsetIntoTargetData onwards. Because targetData is passed by ref, the implementation
        /// may replace the array.
        /// </summary>
        void ReadData(FileStreamInfo fileStreamInfo, long offsetInFileStream, int numberOfBytesToRead,
            ref byte[] targetData, int offsetIntoTargetData);

        byte[] ReadIndex(Guid fileStreamGuid);
        void UpdateFilestreamIndices(Guid fileStreamGuid, byte[] dataIndex, byte[] deltasIndex);
        void UpdateFileStreamDataLength(Guid fileStreamGuid, long slotLength);
        IList<FilestreamDetails> GetFileStreamDetails(int sessionId, SessionKey sessionKey);
        void CopyToStream(Stream stream, FilestreamDetails filestreamDetails);

        /// <summary>
        /// Creates a filestream writer for writing data to session filestream cache
        /// </summary>
        /// <param name="filestreamDataType"></param>
        /// <param name="channelDataStorageLocation">If channel data, this parameter is used to determines what format the channel data is stored in, if this is unknown, <see cref="ChannelDataStorage.Unknown"/> 
        /// should be used. </param>
        /// <param name="versionToWrite">version of the filestream database data to write </param>
        IFilestreamWriter CreateSessionFilestreamWriter(int sessionId, string connectionString, FilestreamDataType filestreamDataType, Version versionToWrite, ChannelDataStorage channelDataStorageLocation);

        /// <summary>
        /// Creates a filestream that holds no data yet, tagged with its data type, database version
        /// and channel storage location.
        /// </summary>
        FileStreamInfo CreateEmptyFilestream(int sessionId, FilestreamDataType dataType, Version filestreamDatabaseVersion, ChannelDataStorage channelDataStorageLocation);
        void Dispose();

        IFileStreamResource GetFilestreamResource(FileStreamInfo filestreamInfo, string connectionContextConnectionString,
            bool encryptData, AccessMode read);
        FileStreamType GetFileStreamType();
    }

    internal enum AccessMode
    {
        Read,
        Write
    }

    internal interface IFileStreamResource : IDisposable
    {
        bool IsEncrypted { get; }
        long FileStreamPosition { get; }
        long FileStreamLength { get; }
        Stream Read();
        int Read(long offsetInFilestream, byte[] destinationBuffer, int offsetIntoBuffer, int bytesToRead);
        List<T> ReadItems<T>(long offsetInFilestream, ISerializer<T> serializer);
        void CopyToStream(Stream stream);
        void Write(byte[] source);
        void Write(byte[] source, int offsetInSource, int count);
        void Write(Stream stream, long dataLength);
        long WriteItems<T>(ICollection<T> items, ISerializer<T> itemSerializer);
        void Flush();
    }
}
