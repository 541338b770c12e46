/*
 * Declares the writer that serializers write into. It has one Write overload per primitive type,
 * plus DateTime, decimal, strings, and char or byte spans given by index and count. Seek, Flush,
 * Close and ToArray cover positioning and getting the written bytes.
 */
using System.IO;

namespace PRIDETIX.SqlRace.Domain.BinarySerializer
{
    internal interface IBinaryWriterEx
    {
        byte[] ToArray();
        void Close();
        void Write(System.DateTime dt);
        void Flush();
        long Seek(int offset, SeekOrigin origin);
        void Write(bool value);
        void Write(byte value);
        void Write(sbyte value);
        void Write(byte[] buffer);
        void Write(byte[] buffer, int index, int count);
        void Write(char ch);
        void Write(char[] chars);
        void Write(char[] chars, int index, int count);
        void Write(double value);
        void Write(decimal value);
        void Write(short value);
        void Write(ushort value);
        void Write(int value);
        void Write(uint value);
        void Write(long value);
        void Write(ulong value);
        void Write(float value);
        void Write(string value);
    }
} 
