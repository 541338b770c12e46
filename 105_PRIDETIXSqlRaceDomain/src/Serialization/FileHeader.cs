/*
 * Writes and reads a file's leading header: a 16-bit file type followed by the version as text.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using System;
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class FileHeader
    {
        public FileHeader(FileType fileType, Version version)
        {
            FileType = fileType;
            Version = version;
        }

        public FileType FileType { get; private set; }
        public Version Version { get; private set; }

        public void Write(Stream stream)
        {
            stream.WriteUInt16((ushort)FileType);
            stream.WriteString(Version.ToString());
        }

        public static FileHeader ProcessBlock(Stream stream)
        {
            ushort fileType = stream.ReadUInt16();

            // Only file type 2 is accepted; any other value throws an ArgumentException before the
            // version is read.
            if (fileType != 2)
            {
                throw new ArgumentException("The version of SQL Race installed does not support reading from the specified file");
            }

            // Parses the text that Write produced, such as "1.2", and throws if the text is not a
            // valid version.
            var version = new Version(stream.ReadString());

            return new FileHeader((FileType)fileType, version);
        }
    }
}
