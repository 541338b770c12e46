using System;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Repositories.Filestream
{
    /// <summary>
    /// The Data blob of one DataBlobs row as a stream. Read mode reads at any position through a
    /// blob reader; write mode appends: written bytes are gathered and added to the end of the blob
    /// on Flush and on Dispose.
    /// </summary>
    internal class SqliteBlobStream : Stream
    {
        private readonly Guid fileStreamGuid;
        private readonly SQLiteConnection connection;
        private readonly AccessMode accessMode;
        private readonly bool ownsConnection;
        private readonly SqliteBlobReader reader;
        private readonly MemoryStream pending = new MemoryStream();
        private long position;
        private long storedLength;
        private bool disposed;

        public SqliteBlobStream(Guid fileStreamGuid, SQLiteConnection connection, AccessMode accessMode, ISqliteBlobCache sqliteBlobCache, bool readOnlyDb, bool ownsConnection)
        {
            this.fileStreamGuid = fileStreamGuid;
            this.connection = connection;
            this.accessMode = accessMode;
            this.ownsConnection = ownsConnection;
            if (accessMode == AccessMode.Read)
            {
                reader = sqliteBlobCache != null
                    ? sqliteBlobCache.GetOrCreateBlob(fileStreamGuid, connection, readOnlyDb)
                    : new SqliteBlobReader(fileStreamGuid, connection, false);
                storedLength = reader.GetCount();
            }
            else
            {
                using (var command = new SQLiteCommand("SELECT length([Data]) FROM [DataBlobs] WHERE [DataBlobGUID] = @pGuid", connection))
                {
                    command.Parameters.Add("pGuid", DbType.Guid).Value = fileStreamGuid;
                    var length = command.ExecuteScalar();
                    storedLength = length == null || length is DBNull ? 0 : Convert.ToInt64(length);
                }
            }
        }

        public override bool CanRead => accessMode == AccessMode.Read;

        // Seekable in both modes, so that a buffered stream over it can tell the position (in write
        // mode the end of the blob); only read mode moves the position.
        public override bool CanSeek => true;

        public override bool CanWrite => accessMode == AccessMode.Write;

        public override long Length => storedLength + pending.Length;

        public override long Position
        {
            get => accessMode == AccessMode.Read ? position : Length;
            set => Seek(value, SeekOrigin.Begin);
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (!CanRead)
            {
                throw new NotSupportedException("The blob stream was opened for writing.");
            }

            var bytesToRead = (int)Math.Max(0, Math.Min(count, storedLength - position));
            if (bytesToRead > 0)
            {
                reader.Read(buffer, bytesToRead, position, offset);
                position += bytesToRead;
            }

            return bytesToRead;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            if (!CanRead)
            {
                throw new NotSupportedException("The blob stream was opened for writing.");
            }

            position = origin == SeekOrigin.Begin ? offset : origin == SeekOrigin.Current ? position + offset : storedLength + offset;
            return position;
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException("A blob stream only grows by appending.");
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (!CanWrite)
            {
                throw new NotSupportedException("The blob stream was opened for reading.");
            }

            pending.Write(buffer, offset, count);
        }

        /// <summary>
        /// Appends the gathered bytes to the stored blob, creating the row when missing; the
        /// concatenation is cast back to a blob, so that the stored length counts its bytes.
        /// </summary>
        public override void Flush()
        {
            if (accessMode != AccessMode.Write || pending.Length == 0)
            {
                return;
            }

            var data = pending.ToArray();
            using (var command = new SQLiteCommand(@"UPDATE [DataBlobs] SET [Data] = CAST([Data] || @pData AS BLOB) WHERE [DataBlobGUID] = @pGuid;
                INSERT INTO [DataBlobs] ([DataBlobGUID], [Data]) SELECT @pGuid, @pData WHERE changes() = 0;", connection))
            {
                command.Parameters.Add("pGuid", DbType.Guid).Value = fileStreamGuid;
                command.Parameters.Add("pData", DbType.Binary).Value = data;
                command.ExecuteNonQuery();
            }

            storedLength += data.Length;
            pending.SetLength(0);
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposed && disposing)
            {
                disposed = true;
                Flush();
                pending.Dispose();
                if (reader != null && !reader.IsCached)
                {
                    reader.Dispose();
                }

                if (ownsConnection)
                {
                    connection.Dispose();
                }
            }

            base.Dispose(disposing);
        }
    }
}
