/*
 * Declares the reader that the binary serializers consume. It is a position-based view over a
 * Stream with typed reads for integers, floats, booleans, strings and arrays. It also has a
 * settable byte order, skipping, two peeks and ToArray. ReadMetadata returns an MfcMetadata.
 */
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Exceptions;

namespace PRIDETIX.SqlRace.Domain.BinarySerializer
{
    internal interface IBinaryReaderEx
    {
        Stream BaseStream { get; }
        long Position { get; set;  }
        long Length { get; }
        long InitialLength { get; }
        long Remaining { get; }
        bool IsLittleEndian { get; set; }

        byte[] ReadBytes(int size);
        /// <summary>
        /// Takes a byte-order flag on the call itself, unlike the overload above, which takes only
        /// a size.
        /// </summary>
        byte[] ReadBytes(int size, bool littleEndian);
        ushort[] ReadUInt16Array(ulong size);
        bool[] ReadBoolArray(ulong size);
        sbyte ReadSByte();
        byte ReadByte();
        short ReadInt16();
        ushort ReadUInt16();
        int ReadInt32();
        uint ReadUInt32();
        long ReadInt64();
        ulong ReadUInt64();
        double ReadDouble();
        bool ReadBoolean();
        bool ReadBOOL();
        bool ReadTrueFalse();
        string ReadString();
        string ReadString(int length);
        string ReadCString();
        uint PeekUInt32();
        float ReadSingle();
        MfcMetadata ReadMetadata();
        void Skip(int numberOfBytes);

        byte[] ToArray();
        ushort PeekUInt16();
    }
}
