/*
 * Writes cache data into a SQLite-backed blob resource through a connection that this class opens
 * and owns. The constructor opens the connection and hands it to a write-mode MatBlobResource
 * keyed by the stream's Guid. Every write, flush and position query then goes straight to that
 * resource. Dispose releases the resource first and then closes and disposes the connection, doing
 * this only once.
 */
using System;
using System.Data.SQLite;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Repositories.Filestream;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Cache
{
    internal class BlobFilestreamWriter : IFilestreamWriter
    {
        private readonly IFileStreamResource fileStreamResource;
        private readonly SQLiteConnection sqliteConnection;
        private bool disposed;

        public BlobFilestreamWriter(
            string connectionString,
            FileStreamInfo fileStreamInfo,
            ISqliteBlobCache sqliteBlobCache)
        {
            var sqliteConnectionString = SQLiteDataHelper.BuildPooledConnectionString(connectionString);

            this.sqliteConnection = new SQLiteConnection(sqliteConnectionString);
            // The read-only flag comes from the caller's original connection string, not from the
            // pooled string built above, and is passed on to the blob resource.
            var connectionStringBuilder = new SQLiteConnectionStringBuilder(connectionString);

            var readOnly = connectionStringBuilder.ReadOnly;

            //Open the database connection which is used to create temporary content in the blob
            this.sqliteConnection.Open();

            this.FileStreamInfo = fileStreamInfo;
            this.fileStreamResource = new MatBlobResource(
                fileStreamInfo.Guid, this.sqliteConnection, false, AccessMode.Write, sqliteBlobCache, readOnly);
        }

        public FileStreamInfo FileStreamInfo { get; private set; }

        public long FileStreamPosition
        {
            get { return this.fileStreamResource.FileStreamPosition; }
        }

        public void FileStreamWrite(byte[] storage, int offsetInStorageArray, int count)
        {
            this.fileStreamResource.Write(storage, offsetInStorageArray, count);
        }

        public void FileStreamWrite(System.IO.Stream stream, long dataLength)
        {
            this.fileStreamResource.Write(stream, dataLength);
        }

        public void Flush()
        {
            this.fileStreamResource.Flush();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // A second call to Dispose returns here, so the resource and the connection are
            // released at most once.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                // The resource is disposed before the connection because it was built over that
                // connection; closing the connection first would leave the resource holding a
                // closed one.
                this.fileStreamResource.SafeDispose();

                if (this.sqliteConnection != null)
                {
                    if (this.sqliteConnection.State != System.Data.ConnectionState.Closed)
                    {
                        this.sqliteConnection.Close();
                    }
                    this.sqliteConnection.SafeDispose();
                }
            }

            this.disposed = true;
        }
    }
}
