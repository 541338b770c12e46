/*
 * Stores and reads SQL Server FILESTREAM blobs. Writing goes in two steps: a stored procedure
 * inserts a row and returns the blob's path and GUID as output parameters, then the bytes are
 * streamed to that path through a FileStreamResource. The parameter list is built in layers:
 * session and data type first, then optional index bytes, then a zero-length value, and finally
 * the two output parameters. Reads open a new FileStreamResource for each call. Dispose closes any
 * resources held in a lock-guarded dictionary keyed by path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

namespace PRIDETIX.SqlRace.Domain.Repositories.Filestream
{
    internal abstract class FileStreamDalBase : DataAccessBase, IDisposable
    {
        /// <summary>
        /// Equal to int.MaxValue, used as the size of the VarBinary output parameter in ReadIndex.
        /// </summary>
        protected const int MaximumBlobSizeInBytes = 2147483647;

        /// <summary>
        /// Guards readFileStreamResources. Dispose and CloseFileStream take it only to read or
        /// change the dictionary, and close streams outside it.
        /// </summary>
        private readonly object locker = new object();

        private readonly Dictionary<string, FileStreamResource> readFileStreamResources = new Dictionary<string, FileStreamResource>();

        private bool disposed;

        /// <summary>
        /// The connection string goes to the base class, and the context is kept because every
        /// method here opens its own connection from ConnectionContext.ConnectionString.
        /// </summary>
        protected FileStreamDalBase(ConnectionContextBase connectionContext) : base(connectionContext.ConnectionString)
        {
            ConnectionContext = connectionContext;
        }

        protected ConnectionContextBase ConnectionContext { get; private set; }

        protected void CreateEmptyFilestreamWithIndex(int sessionId, FilestreamDataType dataType, string storedProcedureName, byte[] indexData, out string filePath, out Guid fileGuid)
        {
            var parameters = new List<SqlParameter>
                             {
                                 new SqlParameter("@pSessionId", sessionId),
                                 new SqlParameter("@pDataType", dataType),
                             };

            CreateEmptyFilestream(storedProcedureName, parameters, indexData, out filePath, out fileGuid);
        }

        public FilestreamInfo CreateEmptyFilestream(int sessionId, FilestreamDataType dataType)
        {
            string path;
            Guid guid;

            CreateEmptyFilestreamWithIndex(sessionId, dataType, "prc_DataStreamInsert", null, out path, out guid);

            return new FilestreamInfo(guid, path);
        }

        internal void CreateEmptyFilestream(int sessionId, FilestreamDataType dataType, string storedProcedureName, out string filePath, out Guid fileGuid)
        {
            CreateEmptyFilestreamWithIndex(sessionId, dataType, storedProcedureName, null, out filePath, out fileGuid);
        }

        private void CreateEmptyFilestream(string storedProcedureName, ICollection<SqlParameter> sqlParameters,
                                           byte[] indexData, out string filePath, out Guid fileGuid)
        {
            var zeroBytes = new byte[0]; //Send a zero-length array to the database for the .Value column
            if (indexData != null)
            {
                sqlParameters.Add(new SqlParameter("@pIndexData", indexData));
            }

            sqlParameters.Add(new SqlParameter("@pValueData", zeroBytes));

            CreateEmptyFilestream(storedProcedureName, sqlParameters, out filePath, out fileGuid);
        }

        /// <summary>
        /// Runs the procedure on a new connection with a 60-second command timeout and returns the
        /// path and GUID it sets. The output parameters are appended after all input parameters.
        /// </summary>
        private void CreateEmptyFilestream(string storedProcedureName, IEnumerable<SqlParameter> sqlParameters,
                                           out string filePath, out Guid fileGuid)
        {
            using (var connection = new SqlConnection(ConnectionContext.ConnectionString))
            {
                connection.Open();

                using (SqlCommand cmd = connection.CreateCommand()) 
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = storedProcedureName;
                    cmd.CommandTimeout = 60;

                    foreach (var parameter in sqlParameters)
                    {
                        cmd.Parameters.Add(parameter);
                    }

                    // The path is capped at 500 characters, so a longer path returned by the
                    // procedure would be cut short by the provider.
                    var outputPath = new SqlParameter
                                     {
                                         ParameterName = "@pValueDataPathName",
                                         Direction = ParameterDirection.Output,
                                         SqlDbType = SqlDbType.NVarChar,
                                         Size = 500
                                     };

                    var outputGuid = new SqlParameter
                                     {
                                         ParameterName = "@pDataStreamGUID",
                                         Direction = ParameterDirection.Output,
                                         SqlDbType = SqlDbType.UniqueIdentifier
                                     };

                    cmd.Parameters.Add(outputPath);
                    cmd.Parameters.Add(outputGuid);

                    cmd.ExecuteNonQuery();
                    
                    // These casts throw InvalidCastException if the procedure leaves either output
                    // as DBNull.
                    filePath = (string) outputPath.Value;
                    fileGuid = (Guid)outputGuid.Value;
                }
            }
        }

        /// <summary>
        /// Copies only the name, DbType and value of each parameter into DataHelper as an input, so
        /// any direction set on the given SqlParameter objects is ignored.
        /// </summary>
        protected void DeleteFileStream(IEnumerable<SqlParameter> sqlParameters, string storedProcedureName)
        {
            using (var dataHelper = new DataHelper(ConnectionContext.ConnectionString))
            {
                foreach (var parameter in sqlParameters)
                {
                    dataHelper.AddParameter(parameter.ParameterName, ParameterDirection.Input, parameter.DbType, parameter.Value);
                }
                dataHelper.ExecuteNonQuery(storedProcedureName);
            }
        }

        /// <summary>
        /// Returns one FilestreamInfo per row. The result set must have Guid and PathName columns.
        /// An empty result set gives an empty list.
        /// </summary>
        protected IList<FilestreamInfo> GetFileStreamInfo(IEnumerable<SqlParameter> sqlParameters, string storedProcedureName)
        {
            var result = new List<FilestreamInfo>();
            using (var dataHelper = new DataHelper(ConnectionContext.ConnectionString))
            {
                foreach (var parameter in sqlParameters)
                {
                    dataHelper.AddParameter(parameter.ParameterName, ParameterDirection.Input, parameter.DbType, parameter.Value);
                }

                using (var row = dataHelper.ExecuteDataReader(storedProcedureName))
                {
                    // Each ordinal is looked up once before the loop, and GetOrdinal throws if the
                    // column is missing.
                    var guidOrdinal = row.GetOrdinal("Guid");
                    var pathOrdinal = row.GetOrdinal("PathName");
                    while (row.Read())
                    {                        
                        result.Add(new FilestreamInfo((Guid)row[guidOrdinal], (string)row[pathOrdinal]));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the index through an output parameter sized to MaximumBlobSizeInBytes. If the
        /// procedure returns NULL, the byte[] cast throws.
        /// </summary>
        protected byte[] ReadIndex(Guid fileStreamGuid, string storedProcedureName)
        {
            using (var dataHelper = new DataHelper(ConnectionContext.ConnectionString))
            {
                dataHelper.AddParameter("pDataStreamGUID", ParameterDirection.Input, SqlDbType.UniqueIdentifier, fileStreamGuid);
                var outputParam = dataHelper.AddParameter("pIndexData", ParameterDirection.Output, SqlDbType.VarBinary, MaximumBlobSizeInBytes, null);

                dataHelper.ExecuteNonQuery(storedProcedureName);

                return (byte[])outputParam.Value;
            }
        }

        /// <summary>
        /// Unlike WriteDataAndIndex, this passes the collection straight to the procedure without
        /// adding index or zero-length value parameters. The caller must supply what the procedure
        /// needs.
        /// </summary>
        protected Guid WriteData(IEnumerable<SqlParameter> sqlParameterCollection, byte[] data, string storedProcedureName)
        {
            string path;
            Guid filestreamGuid;

            CreateEmptyFilestream(storedProcedureName, sqlParameterCollection, out path, out filestreamGuid);

            // Runs only after the row exists and its path is known. If the write fails, the row
            // stays in place and no GUID is returned.
            WriteToFilestream(path, data);

            return filestreamGuid;
        }

        /// <summary>
        /// Same create-then-write sequence, with the index bytes stored by the procedure and the
        /// data streamed afterwards. Both the GUID and the path are returned.
        /// </summary>
        protected FilestreamInfo WriteDataAndIndex(int sessionId, byte[] data, byte[] index, string storedProcedureName, FilestreamDataType dataType)
        {
            string path;
            Guid filestreamGuid;

            CreateEmptyFilestreamWithIndex(sessionId, dataType, storedProcedureName, index, out path, out filestreamGuid);

            WriteToFilestream(path, data);

            return new FilestreamInfo(filestreamGuid, path);
        }

        /// <summary>
        /// Reads from offset 0 and returns a buffer sized to the smaller of the limit and the
        /// stream length. For example, a 1000-byte stream with max 256 gives 256 bytes, and with
        /// max null it gives all 1000. Any failure, including opening the resource, is rethrown as
        /// IOException with the original as inner exception.
        /// </summary>
        protected byte[] ReadFromFileStream(string filePath, int? maxBytesToRead)
        {
            byte[] buffer;
            try
            {
                using (var filestreamResource = new FileStreamResource(ConnectionContext.ConnectionString, filePath, AccessMode.Read))
                {
                    // The casts to int assume the length fits in an int. A stream longer than
                    // int.MaxValue would overflow here.
                    var bytesToRead = maxBytesToRead.HasValue
                                          ? (int) Math.Min(maxBytesToRead.Value, filestreamResource.FileStreamLength)
                                          : (int) filestreamResource.FileStreamLength;
                    buffer = new byte[bytesToRead];
                    filestreamResource.Read(0, buffer, 0, bytesToRead);
                    filestreamResource.Close();

                }
            }
            catch (Exception ex)
            {
                throw new IOException("Unable to read data from the filestream.", ex);
            }

            return buffer;
        }

        /// <summary>
        /// Writes the whole array from offset 0. A null array throws at data.Length after the
        /// resource has been opened.
        /// </summary>
        private void WriteToFilestream(string filePath, byte[] data)
        {
            using (var filestreamResource = new FileStreamResource(ConnectionContext.ConnectionString, filePath, AccessMode.Write))
            {
                filestreamResource.Write(data, 0, data.Length);
                filestreamResource.Close();
            }
        }

        /// <summary>
        /// Standard dispose pattern. The finalizer call is suppressed because cleanup has already
        /// run.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag makes a second call do nothing. Tracked read resources are closed only
        /// when disposing is true.
        /// </summary>
        private void Dispose(bool disposing) 
        {
            if (disposed)
                return;

            if (disposing) 
            {
                List<string> readResourceKeys;
                lock (locker)
                {
                    // Takes a snapshot of the keys under the lock, because CloseFileStream removes
                    // entries and the dictionary must not change during enumeration.
                    readResourceKeys = readFileStreamResources.Keys.ToList();
                }

                foreach (var path in readResourceKeys)
                {
                    CloseFileStream(path);
                }
            }

            disposed = true;
        }

        /// <summary>
        /// Opens and closes a new resource for each call, so nothing is added to
        /// readFileStreamResources. targetData must already be large enough: offsetIntoTargetData
        /// plus numberOfBytesToRead must fit in it.
        /// </summary>
        public virtual void ReadData(FilestreamInfo fileStreamInfo, long offsetInFileStream, int numberOfBytesToRead, ref byte[] targetData, int offsetIntoTargetData)
        {
            using (var filestreamResource = new FileStreamResource(ConnectionContext.ConnectionString, fileStreamInfo.Path, AccessMode.Read))
            {
                filestreamResource.Read(offsetInFileStream, targetData, offsetIntoTargetData, numberOfBytesToRead);
                filestreamResource.Close();
            }
        }

        /// <summary>
        /// Removes the entry under the lock but closes it outside, so a slow Close does not block
        /// other threads. An unknown path is a no-op because TryGetValue leaves streamResource
        /// null.
        /// </summary>
        private void CloseFileStream(string filePath)
        {
            FileStreamResource streamResource;
            lock (locker)
            {
                if (readFileStreamResources.TryGetValue(filePath, out streamResource))
                {
                    readFileStreamResources.Remove(filePath);
                }
            }

            if(streamResource != null)
            {
                streamResource.Close();
            };
        }
    }
}
