/*
 * Frames configuration blocks. Packing writes a payload with its own 4-byte length prefix into a
 * Deflate stream, optionally through an AES crypto transform, and buffers the result in memory. It
 * then writes a second 4-byte little-endian length and the stored bytes to the target. UnpackBlock
 * reverses the inner part on the stored bytes alone and strips the payload's prefix. Only Deflate
 * is handled; any other scheme throws.
 */
using Google.Protobuf;
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;

namespace SELNEVO.FFC
{
    using CompressionScheme = Protobuf.CompressionScheme;

    internal static class BlockUtils
    {
        internal static void PackBlock(Stream toStream, MemoryStream data, CompressionScheme compression, ICryptoTransform encrypter)
        {
            PackBlock(toStream, s => WriteLengthPrefixed(s, data), compression, encrypter);
        }

        internal static void PackBlock(Stream toStream, IMessage data, CompressionScheme compression, ICryptoTransform encrypter)
        {
            PackBlock(toStream, s => WriteLengthPrefixed(s, data), compression, encrypter);
        }

        /// <summary>
        /// Both public overloads funnel here; write receives the compressing stream, so the payload
        /// and its inner length prefix are compressed together.
        /// </summary>
        private static void PackBlock(Stream toStream, Action<Stream> write, CompressionScheme compression, ICryptoTransform encrypter)
        {
            if (compression != CompressionScheme.Deflate)
            {
                throw new NotImplementedException();
            }

            using (var memoryStream = new MemoryStream(8192))
            {
                if (encrypter != null)
                {
                    var encryptedStream = new CryptoStream(memoryStream, encrypter, CryptoStreamMode.Write);
                    // Closing the Deflate stream first pushes its final compressed bytes into the
                    // crypto stream; leaveOpen keeps the crypto stream usable for FlushFinalBlock.
                    using (var deflateStream = new DeflateStream(encryptedStream, CompressionMode.Compress, leaveOpen: true))
                    {
                        write(deflateStream);
                    }
                    // Flushed rather than disposed so memoryStream stays open. This must run
                    // before memoryStream.Length is read, or the last cipher block would be left
                    // out of the stored length and data.
                    encryptedStream.FlushFinalBlock(); // could have padding
                }
                else
                {
                    using (var deflateStream = new DeflateStream(memoryStream, CompressionMode.Compress, leaveOpen: true))
                    {
                        write(deflateStream);
                    }
                }

                // write length and data to block
                WriteLength(toStream, (int)memoryStream.Length);
                memoryStream.WriteTo(toStream);
            }
        }

        /// <summary>
        /// Takes the stored bytes without the outer length prefix and returns only the payload,
        /// with its inner prefix removed. When a decrypter is given, decryption runs before
        /// decompression, the reverse of PackBlock.
        /// </summary>
        internal static byte[] UnpackBlock(byte[] rawBlock, CompressionScheme compression, ICryptoTransform decrypter)
        {
            if (compression != CompressionScheme.Deflate)
            {
                throw new NotImplementedException();
            }

            using (var memoryStream = new MemoryStream(rawBlock, 0, rawBlock.Length, writable: false))
            {
                if (decrypter != null)
                {
                    using (var decryptedStream = new CryptoStream(memoryStream, decrypter, CryptoStreamMode.Read))
                    using (var deflateStream = new DeflateStream(decryptedStream, CompressionMode.Decompress))
                    {
                        return ReadLengthPrefixed(deflateStream);
                    }
                }
                else
                {
                    using (var deflateStream = new DeflateStream(memoryStream, CompressionMode.Decompress))
                    {
                        return ReadLengthPrefixed(deflateStream);
                    }
                }
            }
        }

        /// <summary>
        /// Decodes a base-128 varint at offset and advances offset past it. The first five bytes
        /// add 7 bits each; up to five more are consumed but ignored, and a tenth byte with its
        /// continuation bit set throws. Example: bytes 0xAC 0x02 give 0x2C | (0x02 &lt;&lt; 7) =
        /// 300 and advance offset by 2.
        /// </summary>
        internal static int ReadProtobufLength(byte[] block, ref int offset)
        {
            int length = 0;
            for (int i = 0; i < 32; i += 7)
            {
                int b = block[offset++];
                length |= (b & 0x7F) << i;
                if ((b & 0x80) == 0)
                {
                    return length;
                }
            }

            for (int i = 32; i < 64; i += 7)
            {
                int b = block[offset++];
                if ((b & 0x80) == 0)
                {
                    return length;
                }
            }

            throw new IOException("Expected record length prefix");
        }

        /// <summary>
        /// Writes a fixed 4-byte little-endian value, so 300 becomes 2C 01 00 00; ReadLength is its
        /// inverse.
        /// </summary>
        internal static void WriteLength(Stream stream, int length)
        {
            stream.WriteByte((byte)((length) & 0xFF));
            stream.WriteByte((byte)((length >> 8) & 0xFF));
            stream.WriteByte((byte)((length >> 16) & 0xFF));
            stream.WriteByte((byte)((length >> 24) & 0xFF));
        }

        internal static int ReadLength(Stream stream)
        {
            int len0 = stream.ReadByte();
            int len1 = stream.ReadByte();
            int len2 = stream.ReadByte();
            int len3 = stream.ReadByte();
            if (len0 == -1 || len1 == -1 || len2 == -1 || len3 == -1)
            {
                throw new EndOfStreamException();
            }

            // A fourth byte of 0x80 or more yields a negative int, which ReadLengthPrefixed
            // rejects.
            return len0 | (len1 << 8) | (len2 << 16) | (len3 << 24);
        }

        internal static void WriteLengthPrefixed(Stream stream, IMessage data)
        {
            WriteLength(stream, data.CalculateSize());
            data.WriteTo(stream);
        }

        internal static void WriteLengthPrefixed(Stream stream, MemoryStream data)
        {
            WriteLength(stream, (int)data.Length);
            data.WriteTo(stream);
        }

        internal static byte[] ReadLengthPrefixed(Stream stream)
        {
            int length = ReadLength(stream);
            if (length < 0)
            {
                throw new InvalidDataException("Invalid block length prefix");
            }

            int initialSize;
            // A seekable input lets the prefix be checked against the bytes remaining before
            // allocating, so a corrupt prefix cannot force a large array.
            if (stream.CanSeek)
            {
                if (length > stream.Length - stream.Position)
                {
                    throw new EndOfStreamException();
                }

                initialSize = length;
            }
            else
            {
                // grow the buffer with the data actually read rather than trusting the prefix
                initialSize = Math.Min(length, 81920);
            }

            byte[] buffer = new byte[initialSize];

            int offset = 0;
            while (offset < length)
            {
                if (offset == buffer.Length)
                {
                    // Doubling is capped at length: for a prefix of 200000 on a non-seekable
                    // stream the buffer grows 81920, 163840, then 200000.
                    Array.Resize(ref buffer, (int)Math.Min(length, (long)buffer.Length * 2));
                }

                // Read may return fewer bytes than asked, so the loop continues until length bytes
                // have arrived; a return of zero means the stream ended early.
                int nRead = stream.Read(buffer, offset, buffer.Length - offset);
                if (nRead == 0)
                {
                    throw new EndOfStreamException();
                }

                offset += nRead;
            }

            return buffer;
        }
    }
}
