/*
 * Reads a string stored with a single-byte length prefix and decodes its bytes as ASCII, so any
 * byte above 127 becomes '?'.
 */
using System;
using System.IO;
using System.Text;

namespace ZenteRix.Plugins.EventFilterDisplay.EVMHelper
{
    public static class BinaryReaderMfcExtensions
    {
        public static string ReadMfcCString(this BinaryReader br)
        {
            var length = br.DetermineCStringLength();
            if (length == 0) { return String.Empty; }

            var rawString = br.ReadBytes((int)length);
            return Encoding.ASCII.GetString(rawString);
        }

        private static uint DetermineCStringLength(this BinaryReader br)
        {
            var firstByte = br.ReadByte();
            // Lengths 0 to 254 are used as they are, while a prefix byte of 255 throws, so longer
            // strings cannot be read.
            if (firstByte < 255)
            {
                return firstByte;
            }
            else
            {
                throw new NotSupportedException("Reading this CString is not supported (length >= 255)");
            }
        }
    }
}
