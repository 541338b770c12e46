using SELNEVO.Utilities;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Serialization;
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Repositories.Filestream
{
   /// <summary>
   /// Reads or writes one stored stream in a single mode. Encrypted writes are held in memory and
   /// encrypted as a whole on dispose; encrypted reads decrypt the whole stream.
   /// </summary>
   internal abstract class FileStreamResourceBase : IFileStreamResource
   {
      #region Constructors and Destructor

      /// <summary>
      /// Initializes a new instance of the <see cref="FileStreamResourceBase"/> class.
      /// </summary>
      /// <param name="fileStream">The file stream.</param>
      /// <param name="accessMode">The access mode.</param>
      /// <param name="isEncrypted">if set to <c>true</c> [is encrypted].</param>
      protected FileStreamResourceBase(Stream fileStream, AccessMode accessMode, bool isEncrypted)
      {
         this.fileStream = fileStream;
         this.accessMode = accessMode;
         this.isEncrypted = isEncrypted;

         // Encryption needs the complete payload, so encrypted writes are gathered in a pooled
         // memory stream; plain writes pass through a 64 KiB buffer to the file stream. Read mode
         // has no buffer.
         bufferStream = (accessMode == AccessMode.Write)
            ? (isEncrypted
               ? SerializationMemoryStreamPool.GetStream()
               : new BufferedStream(fileStream, TargetChunkSize))
            : null;

         encryption = isEncrypted ? new Encryption(EncryptionKey) : null;
         metricsCounters = ServiceLocator.GetInstance<IApplicationFilestreamCounters>();
      }

      #endregion

      #region Public Properties

      /// <summary>
      /// Gets a value indicating whether this instance is encrypted.
      /// </summary>
      /// <value>
      /// 	<c>true</c> if this instance is encrypted; otherwise, <c>false</c>.
      /// </value>
      public bool IsEncrypted
      {
         get { return isEncrypted; }
      }

      /// <summary>
      /// Gets the file stream position.
      /// </summary>
      /// <value>The file stream position.</value>
      public long FileStreamPosition
      {
         get
         {
            if (disposed)
               throw new ObjectDisposedException("FileStreamResourceBase");

            // In write mode this is the buffered position, which for encrypted data counts
            // plaintext bytes, not bytes on disk.
            return (accessMode == AccessMode.Read)
               ? 0
               : bufferStream.Position;
         }
      }

      /// <summary>
      /// Gets the total length of the filestream that this instance represents
      /// </summary>
      public long FileStreamLength
      {
         get
         {
            if (disposed)
               throw new ObjectDisposedException("FileStreamResourceBase");

            // Encrypted length on disk differs from the plaintext length, so it is not reported in
            // read mode.
            return (accessMode == AccessMode.Read)
               ? (isEncrypted)
                  ? throw new NotSupportedException()
                  : fileStream.Length
               : bufferStream.Length;
         }
      }

      #endregion

      #region Public Methods and Operators

      /// <summary>
      /// Reads all the data from this filestream.
      /// </summary>
      /// <returns></returns>
      public Stream Read()
      {
         CheckBeforeRead();

         if (isEncrypted)
         {
            using var memoryStream = ReadFileStream();
            // The decrypted stream is created non-writable; the caller owns and must dispose it.
            return new MemoryStream(encryption.Decrypt(memoryStream.ToArray()), false);
         }
         else
         {
            return ReadFileStream();
         }
      }

      /// <summary>
      /// Reads the items from this filestream.
      /// </summary>
      /// <typeparam name="T">The type of the items read.</typeparam>
      /// <param name="offsetInFilestream">The offset into the filestream to start reading from.</param>
      /// <param name="serializer">The item serializer.</param>
      /// <returns></returns>
      public List<T> ReadItems<T>(long offsetInFilestream, ISerializer<T> serializer)
      {
         CheckBeforeRead();

         if (offsetInFilestream < 0)
            throw new ArgumentOutOfRangeException(nameof(offsetInFilestream));

         if (serializer == null)
            throw new ArgumentNullException(nameof(serializer));

         if (isEncrypted)
         {
            using var stream = Read();
            stream.Seek(offsetInFilestream, SeekOrigin.Begin);
            return stream.DeserializeItems(serializer);
         }
         else
         {
            // An offset past the end gives length 0 rather than a negative rent size. Streams over
            // 2 GiB overflow the int cast.
            var length = (int)Math.Max(fileStream.Length - offsetInFilestream, 0);
            var sourceBuffer = BufferPool.Rent(length);
            try
            {
               // The rented buffer can be larger than asked, so only the bytes actually read are
               // wrapped.
               length = ReadFileStream(offsetInFilestream, sourceBuffer, 0, length);

               using var stream = new MemoryStream(sourceBuffer, 0, length, false);
               return stream.DeserializeItems(serializer);
            }
            finally
            {
               BufferPool.Return(sourceBuffer, false);
            }
         }
      }

      /// <summary>
      /// Reads data from this filestream into the destination buffer
      /// </summary>
      /// <param name="offsetInFilestream">The offset into the filestream.</param>
      /// <param name="destinationBuffer">The destination buffer.</param>
      /// <param name="offsetIntoBuffer">The offset into the buffer to start writing.</param>
      /// <param name="bytesToRead">The bytes to read.</param>
      /// <returns></returns>
      public int Read(long offsetInFilestream, byte[] destinationBuffer, int offsetIntoBuffer, int bytesToRead)
      {
         CheckBeforeRead();

         #region Argument Checking

         if (offsetInFilestream < 0)
            throw new ArgumentOutOfRangeException(nameof(offsetInFilestream));

         if (destinationBuffer == null)
            throw new ArgumentNullException(nameof(destinationBuffer));

         if ((offsetIntoBuffer < 0) ||
             (bytesToRead < 0) ||
             ((destinationBuffer.Length - offsetIntoBuffer) < bytesToRead))
         {
            throw new ArgumentOutOfRangeException(nameof(offsetIntoBuffer) + ", " + nameof(bytesToRead));
         }

         #endregion

         if (isEncrypted)
         {
            using var memoryStream = ReadFileStream();

            var decrypted = encryption.Decrypt(memoryStream.ToArray());

            // Example: 100 decrypted bytes, offset 90, 20 requested copies 10. An offset beyond
            // the data makes this negative, and Array.Copy throws.
            var remainingBufferSpace = (int)Math.Min(decrypted.Length - offsetInFilestream, bytesToRead);
            Array.Copy(decrypted, offsetInFilestream, destinationBuffer, offsetIntoBuffer, remainingBufferSpace);

            return remainingBufferSpace;
         }

         return ReadFileStream(offsetInFilestream, destinationBuffer, offsetIntoBuffer, bytesToRead);
      }

      /// <summary>
      /// Copies all the data from this filestream into the target stream
      /// </summary>
      /// <param name="stream"></param>
      public void CopyToStream(Stream stream)
      {
         CheckBeforeRead();

         if (stream == null)
            throw new ArgumentNullException(nameof(stream));

         if (isEncrypted)
         {
            using var decryptedStream = Read();

            decryptedStream.CopyTo(stream, TargetChunkSize);
         }
         else
         {
            // Rewinds so the whole stream is copied whatever earlier reads left the position at.
            fileStream.Seek(0, SeekOrigin.Begin);
            fileStream.CopyTo(stream, TargetChunkSize);
         }
      }


      /// <summary>
      /// Writes the contents of the specific Stream to this filestream.
      /// </summary>
      /// <param name="stream">The data stream.</param>
      /// <param name="dataLength">Length of the data.</param>
      public void Write(Stream stream, long dataLength)
      {
         CheckBeforeWrite();

         if (stream == null)
            throw new ArgumentNullException(nameof(stream));

         if (dataLength < 0L)
            throw new ArgumentOutOfRangeException(nameof(dataLength));

         var buffer = BufferPool.Rent(BufferSize);
         try
         {
            var bytesRemainingToWrite = dataLength;

            // Copies exactly dataLength bytes in chunks of at most the rented buffer size; a
            // source that ends early throws EndOfStreamException.
            while (bytesRemainingToWrite > 0L)
            {
               var bytesToRead = (int)Math.Min(bytesRemainingToWrite, buffer.Length);
               var actualBytesRead = stream.Read(buffer, 0, bytesToRead);

               if (actualBytesRead == 0)
                  throw new EndOfStreamException();

               bufferStream.Write(buffer, 0, actualBytesRead);
               bytesRemainingToWrite -= actualBytesRead;
            }
         }
         finally
         {
            BufferPool.Return(buffer, false);
         }
      }

      /// <summary>
      /// Writes the items to this filestream.
      /// </summary>
      /// <typeparam name="T">The type of the items to write.</typeparam>
      /// <param name="items">The items.</param>
      /// <param name="itemSerializer">The item serializer.</param>
      public long WriteItems<T>(ICollection<T> items, ISerializer<T> itemSerializer)
      {
         CheckBeforeWrite();

         if (items == null)
            throw new ArgumentNullException(nameof(items));

         if (itemSerializer == null)
            throw new ArgumentNullException(nameof(itemSerializer));

         using var memoryStream = SerializationMemoryStreamPool.GetStream();
         items.SerializeToStream(itemSerializer, memoryStream);

         // Rewind and store data
         memoryStream.Seek(0, SeekOrigin.Begin);

         // Length is taken after serialization, so the returned count is the plaintext byte count.
         Write(memoryStream, memoryStream.Length);
         return memoryStream.Length;
      }

      /// <summary>
      /// Writes the specified source.
      /// </summary>
      /// <param name="source">The source.</param>
      public void Write(byte[] source)
      {
         if (source == null)
            throw new ArgumentNullException(nameof(source));

         Write(source, 0, source.Length);
      }

      /// <summary>
      /// Write raw data into the internal buffer ready to be written to the target filestream.
      /// </summary>
      /// <param name="source">The source buffer.</param>
      /// <param name="offsetInSource">The offset into the source buffer to start writing from.</param>
      /// <param name="count">The number of bytes to write.</param>
      /// <remarks>Note that this only writes to the internal write stream. Call Flush to force it to appear in the target filestream</remarks>
      public void Write(byte[] source, int offsetInSource, int count)
      {
         CheckBeforeWrite();

         #region Argument Checking

         if (source == null)
            throw new ArgumentNullException(nameof(source));

         if ((offsetInSource < 0) ||
             (count < 0) ||
             ((source.Length - offsetInSource) < count))
         {
            throw new ArgumentOutOfRangeException(nameof(offsetInSource) + ", " + nameof(count));
         }

         #endregion

         // Encrypted data reaches the file only on Dispose; plain data reaches it on Flush or
         // Dispose.
         bufferStream.Write(source, offsetInSource, count);
      }

      /// <summary>
      /// Flushes the internal buffer stream with this FileStream
      /// </summary>
      public void Flush()
      {
         CheckBeforeWrite();

         bufferStream.Flush();
      }

      /// <summary>
      ///   Performs application-defined tasks associated with freeing, releasing, or
      ///   resetting unmanaged resources.
      /// </summary>
      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }

      #endregion

      #region Methods

      /// <summary>
      /// Releases unmanaged and - optionally - managed resources
      /// </summary>
      /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
      protected virtual void Dispose(bool disposing)
      {
         if (!disposed)
         {
            if (disposing)
            {
               // dispose managed resources

               if (accessMode == AccessMode.Write)
               {
                  // Order matters: the buffer is flushed first, then encrypted data is written,
                  // then the file stream is flushed, so nothing is lost before disposal.
                  bufferStream.Flush();

                  if (isEncrypted)
                     EncryptAndWriteBufferedData();

                  fileStream.Flush();
               }

               // The file stream is disposed before the buffer; in plain mode the BufferedStream
               // wraps it and has already been flushed.
               fileStream.SafeDispose();
               bufferStream.SafeDispose();
            }

            disposed = true;
         }
      }

      private void EncryptAndWriteBufferedData()
      {
         var data = (bufferStream as MemoryStream).ToArray();
         // Convert.ToUInt32 throws for lengths that do not fit, and Encrypt may update length
         // through ref.
         var length = Convert.ToUInt32(data.Length);

         var encryptedData = encryption.Encrypt(data, ref length);

         // Only the file write is timed; encryption time is excluded from the metric.
         var sw = Stopwatch.StartNew();

         fileStream.Write(encryptedData, 0, encryptedData.Length);

         sw.Stop();

         LogWriteTimings(sw.ToMilliseconds());
      }

      /// <summary>
      /// Reads raw data only from this filestream.
      /// </summary>
      /// <param name="fsOffset">The filestream offset.</param>
      /// <param name="targetBuffer">The target buffer.</param>
      /// <param name="targetOffset">The target offset.</param>
      /// <param name="length">The length.</param>
      /// <returns></returns>
      private int ReadFileStream(long fsOffset, byte[] targetBuffer, int targetOffset, int length)
      {
         var sw = Stopwatch.StartNew();

         fileStream.Seek(fsOffset, SeekOrigin.Begin);

         var remainingBytes = length;
         // Loops because Stream.Read may return fewer bytes than asked; it stops early at end of
         // file and returns the short count.
         while (remainingBytes > 0)
         {
            int nBytesRead = fileStream.Read(targetBuffer, targetOffset, remainingBytes);
            if (nBytesRead == 0)  // EOF reached
            {
               break;
            }
            remainingBytes -= nBytesRead;
            targetOffset += nBytesRead;
         }

         sw.Stop();

         LogReadTimings(sw.ToMilliseconds());

         return length - remainingBytes;
      }

      /// <summary>
      /// Reads all the data from this filestream
      /// </summary>
      /// <param name="fsOffset">The filestream offset to start reading from</param>
      /// <returns></returns>
      private MemoryStream ReadFileStream(long fsOffset = 0)
      {
         // The pooled stream is returned rewound; the caller must dispose it to give it back to
         // the pool.
         MemoryStream memoryStream = SerializationMemoryStreamPool.GetStream();
         var sw = Stopwatch.StartNew();

         fileStream.Seek(fsOffset, SeekOrigin.Begin);

         fileStream.CopyTo(memoryStream, TargetChunkSize);

         sw.Stop();

         LogReadTimings(sw.ToMilliseconds());

         memoryStream.Seek(0, SeekOrigin.Begin);
         return memoryStream;
      }

      /// <summary>
      /// Checks before reading
      /// </summary>
      /// <exception cref="ObjectDisposedException">If called after disposing</exception>
      /// <exception cref="System.InvalidOperationException">If not in read mode</exception>
      private void CheckBeforeRead()
      {
         if (disposed)
            throw new ObjectDisposedException(nameof(FileStreamResourceBase));

         if (accessMode != AccessMode.Read)
            throw new InvalidOperationException("accessMode != " + nameof(AccessMode.Read));
      }

      /// <summary>
      /// Checks before writing
      /// </summary>
      /// <exception cref="ObjectDisposedException">If called after disposing</exception>
      /// <exception cref="System.InvalidOperationException">If not in write mode</exception>
      private void CheckBeforeWrite()
      {
         if (disposed)
            throw new ObjectDisposedException(nameof(FileStreamResourceBase));

         if (accessMode != AccessMode.Write)
            throw new InvalidOperationException("accessMode != " + nameof(AccessMode.Write));
      }

      private void LogReadTimings(double elapsedTime)
      {
         // Log filestream timings
         metricsCounters?.FilestreamReadElapsedTime.IncrementBy(elapsedTime);
      }

      private void LogWriteTimings(double elapsedTime)
      {
         // Log filestream timings
         metricsCounters?.FilestreamWriteElapsedTime.IncrementBy(elapsedTime);
      }

      /// <summary>
      /// The shared pool returns arrays at least as large as requested, so lengths must be tracked
      /// separately.
      /// </summary>
      private static ArrayPool<byte> BufferPool { get; } = ArrayPool<byte>.Shared;

      #endregion

      #region Fields

      private const string EncryptionKey = "ENCRYPTION-KEY-PLACEHOLDER";
      /// <summary>
      /// 65536 bytes (64 KiB) is used for both the write buffer and copy chunks.
      /// </summary>
      private const int TargetChunkSize = 65536;
      /// <summary>
      /// 1048576 bytes (1 MiB) per chunk when copying a source stream in Write.
      /// </summary>
      private const int BufferSize = 1048576;

      private readonly Stream fileStream;
      private readonly AccessMode accessMode;
      private readonly bool isEncrypted;
      private readonly SELNEVO.Utilities.Encryption encryption;
      private readonly Stream bufferStream;
      private readonly IApplicationFilestreamCounters metricsCounters;
      private bool disposed;
      #endregion
   }
}
