/*
 * Writes cache data to a filestream resource supplied by the caller. Every write, flush and
 * position query goes straight to that resource, and the FileStreamInfo passed in is kept for
 * callers to read. The writer creates nothing itself, but Dispose still disposes the supplied
 * resource, so the caller hands over ownership of it when constructing the writer.
 */
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Domain.Repositories.Filestream;
using System;
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Cache
{
    /// <summary>
    /// Writes cache data to a filestream resource. Provides the FilestreamWrite methods and a basic constructor
    /// </summary>
    internal class FileStreamWriter : IFilestreamWriter
    {
        private readonly IFileStreamResource fileStreamResource;

        private bool disposed;

        public FileStreamWriter(IFileStreamResource fileStreamResource, FileStreamInfo fileStreamInfo)
        {
            this.fileStreamResource = fileStreamResource;
            this.FileStreamInfo = fileStreamInfo;
        }

        public FileStreamInfo FileStreamInfo { get; private set; }

        public long FileStreamPosition
        {
            // Position is read live from the resource, so it reflects every write made through
            // either FileStreamWrite overload.
            get { return this.fileStreamResource.FileStreamPosition; }
        }

        public void FileStreamWrite(byte[] storage, int offsetInStorageArray, int count)
        {
            this.fileStreamResource.Write(storage, offsetInStorageArray, count);
        }

        public void FileStreamWrite(Stream stream, long dataLength)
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
            // Repeated calls to Dispose return here, so the supplied resource is disposed at most
            // once.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                this.fileStreamResource.SafeDispose();
            }

            this.disposed = true;
        }
    }
}
