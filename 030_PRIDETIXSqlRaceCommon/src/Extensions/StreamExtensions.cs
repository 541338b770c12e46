namespace PRIDETIX.SqlRace.Common.Extensions
{
    using System;
    using System.IO;

    internal static class StreamExtensions
    {
        /// <summary>
        /// This is a helper extension for performing safe reads from a stream into a given buffer. It will ensure that each read
        /// only returns the max number of bytes that the buffer can contain.
        /// </summary>
        public static int ReadIntoBuffer(this Stream stream, byte[] buffer)
        {
            return ReadFromStream(stream, buffer, buffer.Length);
        }

        /// <summary>
        /// This is a helper extension for performing safe reads from a stream into a given buffer. It will ensure that each read
        /// only returns the max number of bytes that the buffer can contain.
        /// </summary>
        public static int ReadIntoBuffer(this Stream stream, byte[] buffer, int count)
        {
            return ReadFromStream(stream, buffer, count);
        }

        private static int ReadFromStream(Stream stream, byte[] buffer, int count)
        {
            // A count larger than the buffer is clamped to the buffer length; a negative count
            // reads nothing.
            var totalReadChars = Math.Min(buffer.Length, count);
            var totalRead = 0;

            // Read may return fewer bytes than asked, so keep reading until the target is reached
            // or the stream ends.
            while (totalRead < totalReadChars)
            {
                var read = stream.Read(buffer, totalRead, totalReadChars - totalRead);

                // Zero means end of stream; the returned total is then smaller than requested.
                if (read == 0)
                {
                    break;
                }

                totalRead += read;
            }

            return totalRead;
        }
    }
}
