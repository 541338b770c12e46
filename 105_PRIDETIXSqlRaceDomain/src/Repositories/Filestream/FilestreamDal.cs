/*
 * Stores and reads a session's binary data streams kept as SQL Server FILESTREAM rows. Each stream
 * has a database row, identified by a GUID and a file path, that also carries a data index and a
 * deltas index as varbinary columns. Writes go through base-class helpers or a FileStreamResource
 * opened on the row's path. Reads either deserialize items, copy raw bytes out, or fetch the
 * indices through stored procedures. SqlClrFilestreamDal changes block reads so the bytes come
 * back from a CLR stored procedure as an output parameter instead of from the file path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using PRIDETIX.SqlRace.Domain.Infrastructure;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Serialization;

namespace PRIDETIX.SqlRace.Domain.Repositories.Filestream
{
    internal class FilestreamDal : FileStreamDalBase, IFilestreamDal, IDisposable
    {
        public FilestreamDal(ConnectionContextBase connectionContext) : base(connectionContext)
        {
        }

        /// <summary>
        /// Writes already-serialized data and its index in one step through the base helper, naming
        /// the same insert procedure as the generic overload. The helper takes data before index,
        /// the reverse of this signature's order.
        /// </summary>
        public FilestreamInfo Insert(int sessionId, byte[] index, byte[] data, FilestreamDataType dataType)
        {
            return this.WriteDataAndIndex(sessionId, data, index, "prc_DataStreamInsert", dataType);
        }

        public FilestreamInfo Insert<T>(
            int sessionId,
            long firstTimestamp,
            long lastTimestamp,
            ICollection<T> items,
            ISerializer<T> itemSerializer,
            FilestreamDataType dataType)
        {
            // The order matters. The row must be created first because it supplies the path the
            // items are written to and the GUID the index is stored under. The index can only be
            // built once the written length is known.
            string path;
            Guid id;
            this.CreateEmptyFilestreamWithIndex(sessionId, dataType, "prc_DataStreamInsert", null, out path, out id);

            // expand the Filestream (even empty files occupy a small amount of size on disk)
            long lengthWritten;
            using (var fileStreamResource = new FileStreamResource(ConnectionContext.ConnectionString, path, AccessMode.Write))
            {
                // WriteItems returns the byte count written. That count is narrowed to int and
                // combined with 0 and the first and last timestamps into a single index entry. The
                // stored deltas index is then set to an empty array.
                lengthWritten = fileStreamResource.WriteItems(items, itemSerializer);
                fileStreamResource.Close();
            }

            // create the index
            var tempIndex = new SimpleIndexEntry(0, (int)lengthWritten, firstTimestamp, lastTimestamp);

            
            // update the record
            UpdateChannelIndices(id, tempIndex.GetBytes(), new byte[0]);
            return new FilestreamInfo(id, path);
        }

        /// <summary>
        /// Deserializes items starting at the given byte offset of the file behind the path. The
        /// resource is closed explicitly and then disposed by the using block.
        /// </summary>
        public List<T> ReadData<T>(FilestreamInfo fileStreamInfo, long offsetInFileStream, ISerializer<T> serializer)
        {
            using (var fileStreamResource = new FileStreamResource(ConnectionContext.ConnectionString, fileStreamInfo.Path, AccessMode.Read))
            {
                var result = fileStreamResource.ReadItems(offsetInFileStream, serializer);
                fileStreamResource.Close();
                return result;
            }
        }

        /// <summary>
        /// Returns the stored index bytes for the stream by passing the index-get procedure to the
        /// base helper.
        /// </summary>
        public byte[] ReadIndex(Guid fileStreamGuid)
        {
            return this.ReadIndex(fileStreamGuid, "prc_DataStreamIndexGet");
        }

        /// <summary>
        /// Overwrites both stored indices of the stream row in one call. Pass an empty array for an
        /// index with no entries, as Insert&lt;T&gt; does for the deltas index.
        /// </summary>
        public void UpdateChannelIndices(Guid fileStreamGuid, byte[] dataIndex, byte[] deltasIndex)
        {
            using (var dataHelper = new DataHelper(ConnectionContext.ConnectionString))
            {
                dataHelper.AddParameter("pDataStreamGUID", ParameterDirection.Input, SqlDbType.UniqueIdentifier, fileStreamGuid);
                dataHelper.AddParameter("pDataIndex", ParameterDirection.Input, SqlDbType.VarBinary, dataIndex);
                dataHelper.AddParameter("pDeltasIndex", ParameterDirection.Input, SqlDbType.VarBinary, deltasIndex);
                dataHelper.ExecuteNonQuery("dbo.prc_DataStreamUpdate");
            }
        }

        public void GetChannelFilestreamIndices(Guid fileStreamGuid, out byte[] dataIndex, out byte[] deltasIndex)
        {
            using (var dataHelper = new DataHelper(ConnectionContext.ConnectionString))
            {
                dataHelper.AddParameter("pDataStreamGUID", ParameterDirection.Input, SqlDbType.UniqueIdentifier, fileStreamGuid);
                // Both indices come back as output parameters sized to MaximumBlobSizeInBytes, so
                // the procedure must run before their Value properties are read.
                var dataIndexParam = dataHelper.AddParameter("pDataIndex", ParameterDirection.Output, SqlDbType.VarBinary, MaximumBlobSizeInBytes, null);
                var deltasIndexParam = dataHelper.AddParameter("pDeltasIndex", ParameterDirection.Output, SqlDbType.VarBinary, MaximumBlobSizeInBytes, null);
                dataHelper.ExecuteNonQuery("prc_DataStreamGetIndices");
                dataIndex = (byte[]) dataIndexParam.Value;
                deltasIndex = (byte[]) deltasIndexParam.Value;
            }
        }

        /// <summary>
        /// Returns the GUID and path of each stream of the given data type in the session; the base
        /// helper does the reader work.
        /// </summary>
        public IList<FilestreamInfo> GetFileStreamInfo(int sessionId, FilestreamDataType dataType)
        {
            return this.GetFileStreamInfo(
                new List<SqlParameter>
                {
                    new SqlParameter("@pSessionId", sessionId),
                    new SqlParameter("@pDataType", dataType),
                },
                "prc_DataStreamInfoGet");
        }

        public IList<FilestreamDetails> GetFileStreamDetails(int sessionId)
        {
            var filestreamDetails = new List<FilestreamDetails>();

            using (var dataHelper = new DataHelper(ConnectionContext.ConnectionString))
            {
                dataHelper.AddParameter("@pSessionId", ParameterDirection.Input, SqlDbType.Int, sessionId);
                using (DbDataReader reader = dataHelper.ExecuteDataReader("prc_DataStreamDetailsGet"))
                {
                    // Ordinals are resolved once, before the loop. Guid and PathName are cast
                    // directly, while the type and length columns go through
                    // DalHelpers.GetValueForField for typed conversion.
                    var guidIndex = reader.GetOrdinal("Guid");
                    var pathIndex = reader.GetOrdinal("PathName");
                    var dataTypeIndex = reader.GetOrdinal("DataType");
                    var dataLengthIndex = reader.GetOrdinal("DataLength");
                    var dataIndexLengthIndex = reader.GetOrdinal("DataIndexLength");
                    var deltasIndexLengthIndex = reader.GetOrdinal("DeltasIndexLength");
                    while (reader.Read())
                    {
                        var info = new FilestreamInfo((Guid)reader[guidIndex], (string)reader[pathIndex]);
                        filestreamDetails.Add(
                            new FilestreamDetails(
                                info,
                                DalHelpers.GetValueForField<FilestreamDataType>(reader, dataTypeIndex),
                                DalHelpers.GetValueForField<long>(reader, dataLengthIndex),
                                DalHelpers.GetValueForField<long>(reader, dataIndexLengthIndex),
                                DalHelpers.GetValueForField<long>(reader, deltasIndexLengthIndex)));
                    }
                }
            }

            return filestreamDetails;
        }

        /// <summary>
        /// Copies the file behind the stream's path into the caller's stream, opening it for
        /// reading only.
        /// </summary>
        public void CopyToStream(Stream stream, FilestreamDetails filestreamDetails)
        {
            using (var fileStreamResource = new FileStreamResource(ConnectionContext.ConnectionString, filestreamDetails.FileStreamInfo.Path, AccessMode.Read))
            {
                fileStreamResource.CopyToStream(stream);
                fileStreamResource.Close();
            }
        }
    }

    /// <summary>
    /// A DB dal that uses a CLR stored proc for reading blocks of data from the data stream.
    /// </summary>
    internal class SqlClrFilestreamDal : FilestreamDal
    {
        public SqlClrFilestreamDal(ConnectionContextBase connectionContext)
            : base(connectionContext)
        {
        }

        /// <summary>
        /// Reads a block of data from the data stream.
        /// </summary>
        /// <param name="fileStreamInfo">File stream information including the GUID and path.</param>
        /// <param name="offsetInFileStream">The offset, in bytes, to the first byte to read from the file stream.</param>
        /// <param name="numberOfBytesToRead">The number of bytes to read from the file stream.</param>
        /// <param name="targetData">The data buffer to store the contents read from the file stream.</param>
        /// <param name="offsetIntoTargetData">The offset, in bytes, into the <paramref name="targetData"/> buffer that the copied data should be written to.</param>
        public override void ReadData(
            FilestreamInfo fileStreamInfo,
            long offsetInFileStream,
            int numberOfBytesToRead,
            ref byte[] targetData,
            int offsetIntoTargetData)
        {
            using (var dataHelper = new DataHelper(this.ConnectionContext.ConnectionString))
            {
                // With the +1 shift below, a caller offset of 0 asks the procedure for byte 1, the
                // first byte of the stream.
                dataHelper.AddParameter("pDataStreamGUID", ParameterDirection.Input, SqlDbType.UniqueIdentifier, fileStreamInfo.Guid);

                // Data offsets are passed into the CLR starting from 1 (rather than zero)
                dataHelper.AddParameter("pDataOffset", ParameterDirection.Input, SqlDbType.Int, offsetInFileStream + 1);
                dataHelper.AddParameter("pDataLength", ParameterDirection.Input, SqlDbType.Int, numberOfBytesToRead);
                // The bytes come back in an output parameter sized to MaximumBlobSizeInBytes
                // rather than through the file path.
                var parameter = dataHelper.AddParameter(
                    "pData",
                    ParameterDirection.Output,
                    SqlDbType.VarBinary,
                    MaximumBlobSizeInBytes,
                    null);

                dataHelper.ExecuteNonQuery("dbo.prc_DataStreamRead");

                var dataRead = (byte[])parameter.Value;
                // The number of bytes copied is the number the procedure returned,
                // dataRead.Length, not numberOfBytesToRead. targetData must have room for them
                // from offsetIntoTargetData, or BlockCopy throws ArgumentException. Example: 4,096
                // bytes returned into offset 8,192 fill positions 8,192 to 12,287.
                System.Buffer.BlockCopy(dataRead, 0, targetData, offsetIntoTargetData, dataRead.Length);
            }
        }
    }
}
