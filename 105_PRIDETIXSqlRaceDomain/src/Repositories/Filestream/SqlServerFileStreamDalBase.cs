/*
 * Base data access for session data streams kept in SQL Server. Each stream has a database record,
 * which holds its GUID, version and the data and deltas indices, and a byte content reached
 * through an IFileStreamResource. Records and indices go through stored procedures, whose names
 * come from GetStoredProcedureName so a subclass can switch to another procedure set. Byte content
 * goes through the abstract CreateFileStreamResource, which each subclass implements. Insert first
 * creates the record, then writes the bytes. Index and length calls log failures and return empty
 * results, while byte reads, copies and writes log and rethrow.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.Cache;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Repositories.Sessions;
using PRIDETIX.SqlRace.Domain.Serialization;

namespace PRIDETIX.SqlRace.Domain.Repositories.Filestream
{
    internal abstract class SqlServerFileStreamDalBase : DataAccessBase, IFileStreamDal
    {
        /// <summary>
        /// Equal to int.MaxValue. It is the size given to the VarBinary output parameters, so an
        /// index up to that many bytes can be returned.
        /// </summary>
        protected const int MaximumBlobSizeInBytes = 2147483647;
        /// <summary>
        /// Taken from DataAccessFactory for the same connection context. GetMetricsCounters and
        /// GetSession use it.
        /// </summary>
        private readonly ISessionDal sessionDal;

        /// <summary>
        /// Set only in the constructor. CreateEmptyFilestreamWithIndex uses its connection string,
        /// and WriteDataAndIndex uses its DatabaseVersion as the version stored with new records.
        /// </summary>
        protected ConnectionContextBase ConnectionContext { get; private set; }

        public abstract IList<FilestreamDetails> GetFileStreamDetails(int sessionId, SessionKey sessionKey);

        public abstract IFilestreamWriter CreateSessionFilestreamWriter(int sessionId, string connectionString, FilestreamDataType filestreamDataType, Version versionToWrite, ChannelDataStorage channelDataStorageLocation);

        public abstract FileStreamType GetFileStreamType();

        public abstract IFileStreamResource GetFilestreamResource(FileStreamInfo filestreamInfo, string connectionContextConnectionString, bool encryptData, AccessMode read);

        /// <summary>
        /// The context is read before the body runs, so a null context fails here. An empty
        /// connection string is only logged, and the object is still built.
        /// </summary>
        protected SqlServerFileStreamDalBase(ConnectionContextBase connectionContext)
            : base(connectionContext.ConnectionString)
        {
            ConnectionContext = connectionContext;
            sessionDal = DataAccessFactory.GetInstance<ISessionDal>(connectionContext);

            if (string.IsNullOrEmpty(this.ConnectionString))
            {
                Log.Error("An empty connection string was provided to FileStreamDalBase.");
            }
        }

        /// <summary>
        /// Empty hook. Neither SQL Server subclass overrides it or CloseConnection.
        /// </summary>
        public virtual void InitializeConnection(int sessionId)
        {
        }

        public virtual void CloseConnection(int sessionId)
        {
        }

        /// <summary>
        /// Both indices come back in one procedure call through two output parameters. On any
        /// exception both out arrays are set to empty, so callers see empty indices and the failure
        /// appears only in the log.
        /// </summary>
        public virtual void GetFilestreamIndices(Guid fileStreamGuid, out byte[] dataIndex, out byte[] deltasIndex)
        {
            try
            {
                using (var helper = new SqlServerDataHelper(this.ConnectionString))
                {
                    helper.AddParameter("pDataStreamGUID", ParameterDirection.Input, SqlDbType.UniqueIdentifier, fileStreamGuid);
                    DbParameter dataIndexParameter = helper.AddParameter("pDataIndex", ParameterDirection.Output, SqlDbType.VarBinary, MaximumBlobSizeInBytes, null);
                    DbParameter deltasIndexParameter = helper.AddParameter("pDeltasIndex", ParameterDirection.Output, SqlDbType.VarBinary, MaximumBlobSizeInBytes, null);

                    // In the base this runs "dbo.prc_DataStreamGetIndices". The MAT subclass
                    // override turns it into "dbo.prc_MAT_DataStreamGetIndices".
                    helper.ExecuteNonQuery(GetStoredProcedureName("DataStreamGetIndices"));
                    dataIndex = (byte[])dataIndexParameter.Value;
                    deltasIndex = (byte[])deltasIndexParameter.Value;
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Failed to get fileStream [{0}], indices: {1}", fileStreamGuid, exception.Message);
                dataIndex = new byte[0];
                deltasIndex = new byte[0];
            }
        }

        /// <summary>
        /// The parameter order changes here: Insert takes (index, data) and WriteDataAndIndex takes
        /// (data, index).
        /// </summary>
        public virtual FileStreamInfo Insert(int sessionId, byte[] index, byte[] data, FilestreamDataType dataType)
        {
            return this.WriteDataAndIndex(sessionId, data, index, dataType);
        }

        /// <summary>
        /// The stream is opened for unencrypted reading. Unlike the byte overload, a failure is
        /// logged and an empty list is returned, not rethrown.
        /// </summary>
        public virtual List<T> ReadData<T>(FileStreamInfo fileStreamInfo, long offsetInFileStream, ISerializer<T> serializer)
        {
            try
            {
                using (var resource = this.CreateFileStreamResource(fileStreamInfo, AccessMode.Read, false))
                {
                    return resource.ReadItems(offsetInFileStream, serializer);
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Failed to read data: {0}", exception.Message);
                return new List<T>();
            }
        }

        /// <summary>
        /// Bytes are copied into the caller's targetData starting at offsetIntoTargetData. This
        /// method never reassigns the array, so the caller must size it beforehand.
        /// </summary>
        public virtual void ReadData(FileStreamInfo fileStreamInfo, long offsetInFileStream, int numberOfBytesToRead, ref byte[] targetData, int offsetIntoTargetData)
        {
            // A null info or a zero count is logged and returns with targetData untouched. Other
            // counts go straight to the resource.
            if (fileStreamInfo == null)
            {
                Log.Error("Failed to read data from fileStream, a null file stream info was provided.");
                return;
            }

            if (numberOfBytesToRead == 0)
            {
                Log.Error("Failed to read data from fileStream, zero bytes were requested.");
                return;
            }

            try
            {
                using (var resource = CreateFileStreamResource(fileStreamInfo, AccessMode.Read, false))
                {
                    resource.Read(offsetInFileStream, targetData, offsetIntoTargetData, numberOfBytesToRead);
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Failed to read data from fileStream: {0}", exception.Message);
                // Rethrown so a caller never reads a partly filled buffer as good data.
                throw;
            }
        }

        /// <summary>
        /// A failure returns an empty array, the same result as an empty index.
        /// </summary>
        public virtual byte[] ReadIndex(Guid fileStreamGuid)
        {
            try
            {
                using (var helper = new SqlServerDataHelper(this.ConnectionString))
                {
                    helper.AddParameter("pDataStreamGUID", ParameterDirection.Input, SqlDbType.UniqueIdentifier, fileStreamGuid);
                    DbParameter indexData = helper.AddParameter("pIndexData", ParameterDirection.Output, SqlDbType.VarBinary, MaximumBlobSizeInBytes, null);

                    helper.ExecuteNonQuery(GetStoredProcedureName("DataStreamIndexGet"));
                    return (byte[])indexData.Value;
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Failed to read fileStream [{0}] index: {1}", fileStreamGuid, exception.Message);
                return new byte[0];
            }
        }

        /// <summary>
        /// Both indices are replaced in one procedure call. Errors are logged with the arrays and
        /// swallowed, so the caller gets no sign the update failed.
        /// </summary>
        public virtual void UpdateFilestreamIndices(Guid fileStreamGuid, byte[] dataIndex, byte[] deltasIndex)
        {
            try
            {
                using (var helper = new SqlServerDataHelper(this.ConnectionString))
                {
                    helper.AddParameter("pDataStreamGUID", ParameterDirection.Input, SqlDbType.UniqueIdentifier, fileStreamGuid);
                    helper.AddParameter("pDataIndex", ParameterDirection.Input, SqlDbType.VarBinary, dataIndex);
                    helper.AddParameter("pDeltasIndex", ParameterDirection.Input, SqlDbType.VarBinary, deltasIndex);

                    helper.ExecuteNonQuery(GetStoredProcedureName("DataStreamUpdate"));
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Failed to update fileStream [{0}], data index [{1}], delta index [{2}]: {3}", fileStreamGuid, dataIndex, deltasIndex, exception.Message);
            }
        }

        /// <summary>
        /// Stores the stream's slot data length. Failures are logged and swallowed. The native
        /// subclass overrides this to do nothing.
        /// </summary>
        public virtual void UpdateFileStreamDataLength(Guid fileStreamGuid, long slotLength)
        {
            try
            {
                using (var helper = new SqlServerDataHelper(this.ConnectionString))
                {
                    helper.AddParameter("pDataStreamGUID", ParameterDirection.Input, SqlDbType.UniqueIdentifier, fileStreamGuid);
                    helper.AddParameter("pSlotDataLength", ParameterDirection.Input, SqlDbType.BigInt, slotLength);

                    helper.ExecuteNonQuery(GetStoredProcedureName("DataStreamUpdateSlotDataLength"));
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Failed to update fileStream [{0}], slot length {1}", fileStreamGuid, slotLength);
            }
        }

        /// <summary>
        /// Writes an Int64 length prefix and then the whole content, which is read into one buffer
        /// in memory. For example, a 1000-byte stream produces the value 1000 followed by 1000
        /// bytes.
        /// </summary>
        public virtual void CopyToStream(Stream stream, FilestreamDetails filestreamDetails)
        {
            if (stream == null)
            {
                Log.Error("Failed to copy to stream, a null stream was provided.");
                return;
            }

            // A null details object, a null info or an empty path all stop here, without writing
            // anything to the stream.
            if (string.IsNullOrEmpty(filestreamDetails?.FileStreamInfo?.Path))
            {
                Log.Error("Failed to copy to stream, a null file stream details or path was provided.");
                return;
            }

            try
            {
                using (var resource = CreateFileStreamResource(filestreamDetails.FileStreamInfo, AccessMode.Read, false))
                {
                    var fileStreamLength = resource.FileStreamLength;
                    stream.WriteInt64(fileStreamLength);

                    var buffer = new byte[fileStreamLength];
                    resource.Read(0, buffer, 0, buffer.Length);
                    stream.Write(buffer, 0, buffer.Length);
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Failed to copy to stream: {0}", exception.Message);
                throw;
            }
        }

        /// <summary>
        /// Creates a record with no index: the null index makes CreateEmptyFilestreamWithIndex
        /// leave out pIndexData. The record's version is the given version as text, for example
        /// "1.0".
        /// </summary>
        public virtual FileStreamInfo CreateEmptyFilestream(int sessionId, FilestreamDataType dataType, Version filestreamDatabaseVersion, ChannelDataStorage channelDataStorageLocation)
        {
            return this.CreateEmptyFilestreamWithIndex(sessionId, dataType, null, filestreamDatabaseVersion.ToString());
        }

        /// <summary>
        /// Nothing to release in the base. The MAT subclass overrides this to dispose its folder
        /// mapper.
        /// </summary>
        public virtual void Dispose()
        {
        }

        /// <summary>
        /// Null or empty data is logged and skipped, so no empty write is ever issued. Write errors
        /// are logged and rethrown, so Insert does not return info for a record whose data was
        /// never written.
        /// </summary>
        protected virtual void WriteToFilestream(FileStreamInfo fileStreamInfo, byte[] data)
        {
            if (string.IsNullOrEmpty(fileStreamInfo?.Path))
            {
                Log.Error("Failed to write to fileStream, a null or empty file path was provided.");
                return;
            }

            if ((data == null) || (data.Length == 0))
            {
                Log.Error("Failed to write to fileStream, a null or empty data array was provided.");
                return;
            }

            try
            {
                // Opened for unencrypted writing. The whole array is written at the resource's
                // start position.
                using (var resource = CreateFileStreamResource(fileStreamInfo, AccessMode.Write, false))
                {
                    resource.Write(data, 0, data.Length);
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Failed to write to fileStream: {0}", exception.Message);
                throw;
            }
        }

        /// <summary>
        /// The GUID and path are produced by the stored procedure. The returned info carries the
        /// databaseVersion argument, the version stored with the record.
        /// </summary>
        protected virtual FileStreamInfo CreateEmptyFilestreamWithIndex(int sessionId, FilestreamDataType dataType, byte[] indexData, string databaseVersion)
        {
            // Uses the context's connection string, which is the same string passed to the base
            // constructor.
            using (var helper = new SqlServerDataHelper(this.ConnectionContext.ConnectionString))
            {
                // The only call in this class that sets a timeout. The others keep the helper's
                // default.
                helper.CommandTimeout = 60;

                helper.AddParameter("pSessionId", ParameterDirection.Input, SqlDbType.Int, sessionId);
                helper.AddParameter("pDataType", ParameterDirection.Input, SqlDbType.Int, dataType);
                helper.AddParameter("pVersion", ParameterDirection.Input, SqlDbType.NVarChar, databaseVersion);

                // The index parameter is added only when an index is supplied, so
                // CreateEmptyFilestream creates a record without one.
                if (indexData != null)
                {
                    helper.AddParameter("pIndexData", ParameterDirection.Input, SqlDbType.VarBinary, indexData);
                }

                DbParameter filestreamGuid = helper.AddParameter("pDataStreamGUID", ParameterDirection.Output, SqlDbType.UniqueIdentifier, 32);
                // Size -1 lets the returned path be of any length.
                DbParameter filestreamPath = helper.AddParameter("pValueDataPathName", ParameterDirection.Output, SqlDbType.NVarChar, -1, string.Empty);

                helper.ExecuteNonQuery(GetStoredProcedureName("DataStreamInsertV1"));

                var fileStreamPath = filestreamPath.Value.ToString();
                // new Version needs at least major.minor: "1.0" parses, but "1" or null throws,
                // and the record already exists by the time this runs.
                return new FileStreamInfo((Guid)filestreamGuid.Value, fileStreamPath, new Version(databaseVersion));
            }
        }

        /// <summary>
        /// Returns null both when the session is not found and when the lookup throws.
        /// </summary>
        protected virtual FilestreamCounters GetMetricsCounters(int sessionId)
        {
            try
            {
                var session = this.sessionDal.GetSessionById(sessionId);
                if (session != null)
                {
                    return session.FilestreamCounters;
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Error Get FilestreamCounters");
            }

            return null;
        }

        /// <summary>
        /// Used by the MAT subclass to build a session's folder.
        /// </summary>
        protected virtual SessionKey GetSession(int sessionId)
        {
            return this.sessionDal.GetSessionKey(sessionId);
        }

        /// <summary>
        /// Each subclass builds its own kind of resource. Every read and write in this class goes
        /// through here.
        /// </summary>
        protected abstract IFileStreamResource CreateFileStreamResource(FileStreamInfo info, AccessMode mode, bool isEncrypted);

        /// <summary>
        /// Turns "DataStreamIndexGet" into "dbo.prc_DataStreamIndexGet".
        /// </summary>
        protected virtual string GetStoredProcedureName(string id)
        {
            return "dbo.prc_" + id;
        }

        /// <summary>
        /// The record is created before the bytes are written. If the write throws, the exception
        /// reaches the caller and the created record remains. With null or empty data the write is
        /// skipped and the info for the empty record is still returned.
        /// </summary>
        private FileStreamInfo WriteDataAndIndex(int sessionId, byte[] data, byte[] index, FilestreamDataType dataType)
        {
            var filestreamInfo = this.CreateEmptyFilestreamWithIndex(sessionId, dataType, index, ConnectionContext.DatabaseVersion);
            WriteToFilestream(filestreamInfo, data);
            return filestreamInfo;
        }
    }
}
