using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;
using System.Collections.Generic;

using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Serialization;

namespace PRIDETIX.SqlRace.Domain.Repositories.Filestream
{
    /// <summary>
    /// Encapsulation of a filestream object.
    /// </summary>
    /// <remarks>
    /// This class should be called inside a serializable transaction
    /// </remarks>
    internal class FileStreamResource : IDisposable
    {
        /// <summary>
        /// 16 KB chunks keep memory use flat however large the stream is.
        /// </summary>
        private const int StreamBufferSize = 16 * 1024;

        private readonly string connectionString;
        private readonly string filePath;

        private bool disposed;
        private Stream fileStream;

        private SqlConnection connection;
        private SqlTransaction transaction;
        
        // Used to protect the critical section of code which performs a seek operation on the shared fileSTream object. A reference to the
        // fileStream object can be accessed by many threads. Each thread that accesses the fileStream object needs to do the following:
        // - Perform a Seek operation to set the filestream pointer correctly.
        // - Read a sample, or a number of samples from the fileStream.
        private readonly object locker = new object();

        /// <summary>
        /// Opens a connection and a transaction that stay open until Dispose. Any other access mode
        /// leaves the stream null, and every member that touches it will then throw.
        /// </summary>
        public FileStreamResource(string connectionString, string filePath, AccessMode accessMode)
        {
            this.connectionString = connectionString;
            this.filePath = filePath;
   
            switch(accessMode)
            {
                case AccessMode.Read:
                    InitialiseToRead();
                    break;
                case AccessMode.Write:
                    InitialiseToWrite();
                    break;
            }
        }

        /// <summary>
        /// Taken under the lock because other threads move the shared position when they seek.
        /// </summary>
        public long FileStreamPosition
        {
            get
            {
                lock (locker)
                {
                    return fileStream.Position;
                }
            }
        }

        public long FileStreamLength
        {
            get
            {
                lock (locker)
                {
                    return fileStream.Length;
                }
            }
        }

        private void InitialiseToWrite()
        {
            connection = new SqlConnection(connectionString);
            connection.Open();
            transaction = connection.BeginTransaction();
            var context = GetTransactionContext(connection, transaction);
            fileStream = new SqlFileStream(filePath, context, FileAccess.Write);
        }

        private void InitialiseToRead()
        {
            connection = new SqlConnection(connectionString);
            connection.Open();
            transaction = connection.BeginTransaction();
            var context = GetTransactionContext(connection, transaction);
            fileStream = new SqlFileStream(filePath, context, FileAccess.Read);
        }

        /// <summary>
        /// SqlFileStream can only be opened with the context of an open transaction, so this must
        /// run inside the transaction just begun.
        /// </summary>
        private static byte[] GetTransactionContext(SqlConnection connection, SqlTransaction transaction)
        {
            object transactionContext;
            
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT GET_FILESTREAM_TRANSACTION_CONTEXT()";
                command.CommandTimeout = 60;
                command.CommandType = CommandType.Text;
                command.Transaction = transaction;
                transactionContext = command.ExecuteScalar();
            }

            if (transactionContext != null)
            {
                return (byte[])transactionContext;
            }
            // A DBNull result is not null, so this check only catches a null result.
            throw new ApplicationException("Unable to get the filestream transaction context.");
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// The stream is flushed and closed before the commit, so the written data is part of the
        /// committed transaction. A second call does nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                //Ensures that data is flushed before the stream is closed
                fileStream.Flush(); 
                
                fileStream.Dispose();

                if (transaction != null)
                {
                    transaction.Commit();
                    transaction.Dispose();
                }

                if (connection != null)
                {
                    if (connection.State != ConnectionState.Closed)
                    {
                        connection.Close();
                    }

                    connection.Dispose();
                }
            }

            disposed = true;
        }

        public void Close()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        public void Write(byte[] source, int offsetInSource, int count)
        {
            lock(locker)
            {
                fileStream.Write(source, offsetInSource, count);
            }
        }

        /// <summary>
        /// Seek and read must happen together under the lock, or another thread could move the
        /// position between them.
        /// </summary>
        public void Read(long offsetInFilestream, byte[] buffer, int offsetIntoBuffer, int bytesToRead)
        {
            lock(locker)
            {
                fileStream.Seek(offsetInFilestream, SeekOrigin.Begin);
                fileStream.Read(buffer, offsetIntoBuffer, bytesToRead);
            }
        }

        public void CopyToStream(Stream stream)
        {
            lock(locker)
            {
                fileStream.Seek(0, SeekOrigin.Begin);

                // Want to avoid reading in the whole file and copying it - that would blow up the memory of the machine
                // so use a buffer such that we only read/copy upto that number of bytes at a time
                var buffer = new byte[StreamBufferSize];

                int bytesRead;

                // Read returns 0 at the end of the stream, which ends the loop.
                while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    stream.Write(buffer, 0, bytesRead);
                }
            }
        }
        
        /// <summary>
        /// Reads at most StreamBufferSize bytes from the source on each pass until dataLength is
        /// reached.
        /// </summary>
        public void Write(Stream stream, long dataLength)
        {
            lock (locker)
            {
                // Want to avoid reading in the whole incoming stream and writing to the filestream - that would blow up the memory of the machine
                // so use a buffer such that we only read/copy upto that number of bytes at a time
                var buffer = new byte[StreamBufferSize];

                var totalBytesWritten = 0L;

                while (totalBytesWritten < dataLength)
                {
                    // The final position will reference the last byte in the data (in the full data stream), so do a final check to get the number of bytes to copy/write
                    var bytesToWrite = Math.Min(StreamBufferSize, dataLength - totalBytesWritten);

                    var bytesRead = stream.Read(buffer, 0, (int)bytesToWrite);

                    if (bytesRead == 0)
                    {
                        break;
                    }

                    fileStream.Write(buffer, 0, bytesRead);

                    totalBytesWritten += bytesRead;
                }
            }
        }

        /// <summary>
        /// Returns the number of bytes written, found from the position before and after; store it
        /// together with the start offset so ReadItems can find the entry again.
        /// </summary>
        public long WriteItems<T>(ICollection<T> items, ISerializer<T> itemSerializer)
        {
            lock (locker)
            {
                // Note the original position, then write the data and the new position
                long currentPosition = fileStream.Position;

                items.SerializeToStream(itemSerializer, fileStream);

                var newPosition = fileStream.Position;
                
                var entrySize = newPosition - currentPosition;
                
                return entrySize;
            }
        }

        /// <summary>
        /// offsetInFilestream must be the position where WriteItems began writing the entry.
        /// </summary>
        public List<T> ReadItems<T>(long offsetInFilestream, ISerializer<T> serializer)
        {
            lock (locker)
            {
                fileStream.Seek(offsetInFilestream, SeekOrigin.Begin);
                return fileStream.DeserializeItems(serializer);
            }
        }
    }
}
