namespace PRIDETIX.SqlRace.Domain.Infrastructure.Cache
{
    using System;
    using System.IO;
    using Domain.Infrastructure.Interfaces;
    using Domain.Repositories.Filestream;

    /// <summary>
    /// Represents a SessionFileStream object.
    /// </summary>
    internal class SessionFileStream : ISessionFileStream
    {
        /// <summary>
        /// Holds a reference to a file stream.
        /// </summary>
        private readonly FileStreamResource fileStreamResource;
        
        /// <summary>
        /// Holds a value indicating whether this SessionFileStream has been disposed of.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Initialises a new instance of the <see cref="SessionFileStream"/> class.
        /// </summary>
        /// <param name="sessionId">
        /// The session ID.
        /// </param>
        /// <param name="fileStreamResource">
        /// The file stream.
        /// </param>
        /// <param name="fileStreamPath">
        /// The file stream path.
        /// </param>
        /// <param name="fileStreamGuid">
        /// The file stream GUID.
        /// </param>
        public SessionFileStream(int sessionId, FileStreamResource fileStreamResource, string fileStreamPath, Guid fileStreamGuid)
        {
            this.fileStreamResource = fileStreamResource;
            this.SessionId = sessionId;
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="SessionFileStream"/> class.
        /// </summary>
        /// <param name="sessionId">
        /// The session ID.
        /// </param>
        /// <param name="connectionString">
        /// The connection string.
        /// </param>
        /// <param name="filestreamInfo">
        /// The file stream information.
        /// </param>
        public SessionFileStream(int sessionId, string connectionString, FilestreamInfo filestreamInfo)
        {
            // Only this constructor sets FilestreamInfo. The other one leaves it null.
            this.SessionId = sessionId;
            this.FilestreamInfo = filestreamInfo;
            // filestreamInfo must not be null, because its Path is read here. The resource is
            // opened for writing only.
            this.fileStreamResource = new FileStreamResource(
                connectionString,
                filestreamInfo.Path,
                AccessMode.Write);
        }

        #region Properties

        /// <summary>
        /// Gets the session id.
        /// </summary>
        public int SessionId { get; private set; }

        /// <summary>
        /// Gets the file stream information.
        /// </summary>
        public FilestreamInfo FilestreamInfo { get; private set; }

        /// <summary>
        /// Gets the file stream position.
        /// </summary>
        public long FileStreamPosition
        {
            get
            {
                // Delegates to the wrapped resource on every call, so the value reflects all
                // writes made through either overload.
                return this.fileStreamResource.FileStreamPosition;
            }
        }

        #endregion

        /// <summary>
        /// Performs a file stream write.
        /// </summary>
        /// <param name="storage">
        /// The storage as a byte array.
        /// </param>
        /// <param name="offsetInStorageArray">
        /// The storage array offset.
        /// </param>
        /// <param name="count">
        /// The number of Bytes to write.
        /// </param>
        public void FileStreamWrite(byte[] storage, int offsetInStorageArray, int count)
        {
            // No disposed check is made here. Writing after Close relies on how the wrapped
            // resource handles that.
            this.fileStreamResource.Write(storage, offsetInStorageArray, count);
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this.Close();
        }

        /// <summary>
        /// Dispose implementation as described in http://msdn.microsoft.com/en-gb/library/system.idisposable.aspx.
        /// </summary>
        /// <param name="disposing">
        /// the disposing parameter is a Boolean that indicates whether the method call comes from a Dispose method.
        /// </param>
        private void Dispose(bool disposing)
        {
            // The flag makes repeated Close or Dispose calls harmless, so the wrapped resource is
            // disposed at most once.
            if (this.disposed)
            {
                return;
            }

            // When disposing is false, the managed resource is not touched and only the flag is
            // set.
            if (disposing)
            {
                // Dispose managed resources.
                this.fileStreamResource.Dispose();
            }

            // Note disposing has been done.
            this.disposed = true;
        }

        /// <summary>
        /// Closes the file stream.
        /// </summary>
        public void Close()
        {
            // Close and Dispose share this single path, so either call releases the same resource.
            this.Dispose(true);

            // Called after the release has completed, so finalization is skipped only once cleanup
            // has run.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Performs a file stream write.
        /// </summary>
        /// <param name="stream">
        /// The stream containing the data.
        /// </param>
        /// <param name="dataLength">
        /// The max length for copy.
        /// </param>
        public void FileStreamWrite(Stream stream, long dataLength)
        {
            // The copy is capped by dataLength and forwarded unchanged to the wrapped resource.
            this.fileStreamResource.Write(stream, dataLength);
        }
    }
}
