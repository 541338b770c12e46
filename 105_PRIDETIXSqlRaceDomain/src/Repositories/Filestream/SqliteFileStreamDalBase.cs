using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.Cache;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Serialization;
using PRIDETIX.SqlRace.Enumerators;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Repositories.Filestream
{
    /// <summary>
    /// Filestreams of a local file: a DataStream row each (session, data type, indices, version)
    /// with its data in the DataBlobs row of the same guid. Reads go through one connection per
    /// session opened by InitializeConnection, or through a connection of their own.
    /// </summary>
    internal abstract class SqliteFileStreamDalBase : DataAccessBase, IFileStreamDal
    {
        /// <summary>
        /// Guards sharedConnection only.
        /// </summary>
        private readonly object connectionLock = new object();
        private SQLiteConnection sharedConnection;
        private ISqliteBlobCache sqliteBlobCache;

        protected SqliteFileStreamDalBase(ConnectionContextBase connectionContext)
            : base(connectionContext.ConnectionString)
        {
            ConnectionContext = connectionContext;
        }

        protected ConnectionContextBase ConnectionContext { get; private set; }

        /// <summary>
        /// Gives the cache of blob readers that reads of this session share.
        /// </summary>
        public void Initialize(ISqliteBlobCache blobCache)
        {
            sqliteBlobCache = blobCache;
        }

        /// <summary>
        /// One shared connection serves the instance. The session id is not used, and later calls
        /// keep the open connection.
        /// </summary>
        public void InitializeConnection(int sessionId)
        {
            lock (connectionLock)
            {
                if (sharedConnection == null)
                {
                    sharedConnection = new SQLiteConnection(SQLiteDataHelper.BuildPooledConnectionString(ConnectionString));
                    sharedConnection.Open();
                }
            }
        }

        public void CloseConnection(int sessionId)
        {
            lock (connectionLock)
            {
                // Reads created after this open their own connection again.
                sharedConnection?.Dispose();
                sharedConnection = null;
            }
        }

        public void GetFilestreamIndices(Guid fileStreamGuid, out byte[] dataIndex, out byte[] deltasIndex)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pGuid", ParameterDirection.Input, DbType.Guid, fileStreamGuid);
                using (var reader = helper.ExecuteDataReader("SELECT [IndexData], [DeltasIndex] FROM [DataStream] WHERE [DataStreamGUID] = @pGuid"))
                {
                    if (reader.Read())
                    {
                        // A NULL column reads as an empty array, and a missing row gives empty
                        // arrays too.
                        dataIndex = reader.IsDBNull(0) ? new byte[0] : (byte[])reader[0];
                        deltasIndex = reader.IsDBNull(1) ? new byte[0] : (byte[])reader[1];
                        return;
                    }
                }
            }

            dataIndex = new byte[0];
            deltasIndex = new byte[0];
        }

        public FileStreamInfo Insert(int sessionId, byte[] index, byte[] data, FilestreamDataType dataType)
        {
            // New filestreams take the version of the connection context's database.
            var fileStreamInfo = CreateFilestream(sessionId, dataType, index, new Version(ConnectionContext.DatabaseVersion));
            // Writes always get a connection of their own; only reads share one.
            using (var resource = CreateResource(fileStreamInfo, AccessMode.Write))
            {
                resource.Write(data, 0, data.Length);
            }

            return fileStreamInfo;
        }

        public List<T> ReadData<T>(FileStreamInfo fileStreamInfo, long offsetInFileStream, ISerializer<T> serializer)
        {
            using (var resource = CreateResource(fileStreamInfo, AccessMode.Read))
            {
                return resource.ReadItems(offsetInFileStream, serializer);
            }
        }

        public void ReadData(FileStreamInfo fileStreamInfo, long offsetInFileStream, int numberOfBytesToRead, ref byte[] targetData, int offsetIntoTargetData)
        {
            using (var resource = CreateResource(fileStreamInfo, AccessMode.Read))
            {
                resource.Read(offsetInFileStream, targetData, offsetIntoTargetData, numberOfBytesToRead);
            }
        }

        public byte[] ReadIndex(Guid fileStreamGuid)
        {
            // The deltas index is read as well, then dropped.
            GetFilestreamIndices(fileStreamGuid, out var dataIndex, out _);
            return dataIndex;
        }

        public void UpdateFilestreamIndices(Guid fileStreamGuid, byte[] dataIndex, byte[] deltasIndex)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pGuid", ParameterDirection.Input, DbType.Guid, fileStreamGuid);
                // A null index is stored as an empty blob rather than NULL. GetFilestreamIndices
                // treats both the same.
                helper.AddParameter("pIndexData", ParameterDirection.Input, DbType.Binary, dataIndex ?? new byte[0]);
                helper.AddParameter("pDeltasIndex", ParameterDirection.Input, DbType.Binary, deltasIndex ?? new byte[0]);
                helper.ExecuteNonQuery("UPDATE [DataStream] SET [IndexData] = @pIndexData, [DeltasIndex] = @pDeltasIndex WHERE [DataStreamGUID] = @pGuid");
            }
        }

        public void UpdateFileStreamDataLength(Guid fileStreamGuid, long slotLength)
        {
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pGuid", ParameterDirection.Input, DbType.Guid, fileStreamGuid);
                helper.AddParameter("pSlotDataLength", ParameterDirection.Input, DbType.Int64, slotLength);
                helper.ExecuteNonQuery("UPDATE [DataStream] SET [SlotDataLength] = @pSlotDataLength WHERE [DataStreamGUID] = @pGuid");
            }
        }

        public IList<FilestreamDetails> GetFileStreamDetails(int sessionId, SessionKey sessionKey)
        {
            var details = new List<FilestreamDetails>();
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, sessionId);
                // The LEFT JOIN keeps streams without a DataBlobs row, whose length is NULL and
                // read as 0. Rows with equal creation times keep insertion order by rowid.
                using (var reader = helper.ExecuteDataReader(@"SELECT s.[DataStreamGUID], s.[DataType], s.[Version], length(b.[Data]), length(s.[IndexData]), length(s.[DeltasIndex]), s.[CreateDateTime]
                    FROM [DataStream] s LEFT JOIN [DataBlobs] b ON b.[DataBlobGUID] = s.[DataStreamGUID]
                    WHERE s.[SessionId] = @pSessionId ORDER BY s.[CreateDateTime], s.rowid"))
                {
                    while (reader.Read())
                    {
                        // A stream without a version is taken to be in the database's own version.
                        var version = reader.IsDBNull(2) ? new Version(ConnectionContext.DatabaseVersion) : new Version(reader.GetString(2));
                        // The guid column is read as text and parsed, so it must hold a guid
                        // string form.
                        var fileStreamInfo = new FileStreamInfo(new Guid(reader[0].ToString()), DatabaseConnectionManager.GetDataSource(ConnectionString), version);
                        if (!reader.IsDBNull(6))
                        {
                            fileStreamInfo.CreateDateTime = reader.GetDateTime(6);
                        }

                        details.Add(new FilestreamDetails(fileStreamInfo, (FilestreamDataType)reader.GetInt32(1),
                                                          reader.IsDBNull(3) ? 0 : reader.GetInt64(3),
                                                          reader.IsDBNull(4) ? 0 : reader.GetInt64(4),
                                                          reader.IsDBNull(5) ? 0 : reader.GetInt64(5))
                                    {
                                        FilestreamDatabaseVersion = version
                                    });
                    }
                }
            }

            return details;
        }

        /// <summary>
        /// Writes the data length as an Int64 followed by the data.
        /// </summary>
        public void CopyToStream(Stream stream, FilestreamDetails filestreamDetails)
        {
            // The whole filestream is held in one buffer, so memory use equals the filestream
            // length.
            using (var resource = CreateResource(filestreamDetails.FileStreamInfo, AccessMode.Read))
            {
                var fileStreamLength = resource.FileStreamLength;
                // The length prefix lets the reader know how many bytes follow.
                stream.WriteInt64(fileStreamLength);
                var buffer = new byte[fileStreamLength];
                resource.Read(0, buffer, 0, buffer.Length);
                stream.Write(buffer, 0, buffer.Length);
            }
        }

        public IFilestreamWriter CreateSessionFilestreamWriter(int sessionId, string connectionString, FilestreamDataType filestreamDataType, Version versionToWrite, ChannelDataStorage channelDataStorageLocation)
        {
            var fileStreamInfo = CreateEmptyFilestream(sessionId, filestreamDataType, versionToWrite, channelDataStorageLocation);
            return new BlobFilestreamWriter(connectionString, fileStreamInfo, sqliteBlobCache);
        }

        public FileStreamInfo CreateEmptyFilestream(int sessionId, FilestreamDataType dataType, Version filestreamDatabaseVersion, ChannelDataStorage channelDataStorageLocation)
        {
            // The new stream starts with an empty index. The storage location does not change
            // where it is written.
            return CreateFilestream(sessionId, dataType, null, filestreamDatabaseVersion);
        }

        public void Dispose()
        {
            // CloseConnection ignores the id; this closes the one shared connection.
            CloseConnection(0);
        }

        public IFileStreamResource GetFilestreamResource(FileStreamInfo filestreamInfo, string connectionContextConnectionString, bool encryptData, AccessMode read)
        {
            // The resource gets a new pooled connection of its own.
            var connection = new SQLiteConnection(SQLiteDataHelper.BuildPooledConnectionString(connectionContextConnectionString));
            connection.Open();
            return new MatBlobResource(filestreamInfo.Guid, connection, encryptData, read, sqliteBlobCache, IsReadOnly(connectionContextConnectionString), true);
        }

        public FileStreamType GetFileStreamType()
        {
            return FileStreamType.Mat;
        }

        /// <summary>
        /// Adds the DataStream row and an empty DataBlobs row for a new filestream.
        /// </summary>
        private FileStreamInfo CreateFilestream(int sessionId, FilestreamDataType dataType, byte[] index, Version version)
        {
            // The same guid keys the DataStream row and its DataBlobs row.
            var guid = Guid.NewGuid();
            using (var helper = new SQLiteDataHelper(ConnectionString))
            {
                helper.AddParameter("pGuid", ParameterDirection.Input, DbType.Guid, guid);
                helper.AddParameter("pSessionId", ParameterDirection.Input, DbType.Int32, sessionId);
                helper.AddParameter("pDataType", ParameterDirection.Input, DbType.Int32, (int)dataType);
                helper.AddParameter("pIndexData", ParameterDirection.Input, DbType.Binary, index ?? new byte[0]);
                helper.AddParameter("pVersion", ParameterDirection.Input, DbType.String, version.ToString());
                // DeltasIndex and Data start as empty blobs, not NULL, so length() on them gives
                // 0.
                helper.ExecuteNonQuery(@"INSERT INTO [DataStream] ([DataStreamGUID], [SessionId], [DataType], [IndexData], [DeltasIndex], [Version])
                        VALUES (@pGuid, @pSessionId, @pDataType, @pIndexData, X'', @pVersion);
                    INSERT INTO [DataBlobs] ([DataBlobGUID], [Data]) VALUES (@pGuid, X'');");
            }

            return new FileStreamInfo(guid, DatabaseConnectionManager.GetDataSource(ConnectionString), version);
        }

        /// <summary>
        /// Reads share the session's connection when one is open; otherwise the resource opens and
        /// closes a connection of its own.
        /// </summary>
        private IFileStreamResource CreateResource(FileStreamInfo fileStreamInfo, AccessMode accessMode)
        {
            // A read only shares the connection while it is open. A write never does.
            lock (connectionLock)
            {
                if (accessMode == AccessMode.Read && sharedConnection != null)
                {
                    return new MatBlobResource(fileStreamInfo.Guid, sharedConnection, false, accessMode, sqliteBlobCache, IsReadOnly(ConnectionString));
                }
            }

            // Outside the lock; opening a new connection does not hold up other callers.
            return GetFilestreamResource(fileStreamInfo, ConnectionString, false, accessMode);
        }

        private static bool IsReadOnly(string connectionString)
        {
            // Taken from the connection string, not from the opened file.
            return new SQLiteConnectionStringBuilder(connectionString).ReadOnly;
        }
    }
}
