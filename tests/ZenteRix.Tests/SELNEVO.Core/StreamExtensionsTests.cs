using System;
using System.Collections.Generic;
using System.IO;
using SELNEVO.Core;
using Xunit;

namespace ZenteRix.Tests.SelnevoCore
{
    public class StreamExtensionsTests
    {
        [Fact]
        public void EveryWrittenTypeReadsBackInOrder()
        {
            var time = new DateTime(2024, 5, 6, 7, 8, 9);
            var guid = Guid.NewGuid();
            using var stream = new MemoryStream();
            stream.WriteBoolean(true);
            stream.WriteInt16(-3);
            // 65000 and 4000000000 are above the signed maximum for their width, so the unsigned
            // paths are what this checks.
            stream.WriteUInt16(65000);
            stream.WriteInt32(-70000);
            stream.WriteUInt32(4000000000);
            stream.WriteInt64(-5000000000L);
            // Both the null and the non-null nullable are written, so both encodings are covered.
            stream.WriteNullableInt64(null);
            stream.WriteNullableInt64(12);
            stream.WriteDouble(1.25);
            stream.WriteDateTime(time);
            stream.WriteGuid(guid);
            stream.WriteString("abc");
            stream.WriteByteArray(new byte[] { 1, 2, 3 });
            stream.WriteDoubleArray(new[] { 0.5, -2.0 });
            stream.WriteLongArray(new[] { 7L, 8L });
            // With a count of 2, only the first two elements are written, and the read below gives
            // { 1, 2 }.
            stream.WriteLongArray(new[] { 1L, 2L, 3L }, 2);
            stream.WriteDoubleArray(new List<double> { 3.0 });
            // An empty string in the list has to come back as an empty string.
            stream.WriteStringList(new List<string> { "x", "" });
            stream.WriteUInt16List(new List<ushort> { 1, 2 });
            stream.WriteUInt32List(new List<uint> { 3, 4 });
            stream.WriteStatus(DataStatusType.Interpolated);
            stream.WriteStatusArray(new[] { DataStatusType.Sample, DataStatusType.Missing });

            stream.Position = 0;
            Assert.True(stream.ReadBoolean());
            Assert.Equal(-3, stream.ReadInt16());
            Assert.Equal(65000, stream.ReadUInt16());
            Assert.Equal(-70000, stream.ReadInt32());
            Assert.Equal(4000000000, stream.ReadUInt32());
            Assert.Equal(-5000000000L, stream.ReadInt64());
            Assert.Null(stream.ReadNullableInt64());
            Assert.Equal(12, stream.ReadNullableInt64());
            Assert.Equal(1.25, stream.ReadDouble());
            Assert.Equal(time, stream.ReadDateTime());
            Assert.Equal(guid, stream.ReadGuid());
            Assert.Equal("abc", stream.ReadString());
            Assert.Equal(new byte[] { 1, 2, 3 }, stream.ReadByteArray());
            Assert.Equal(new[] { 0.5, -2.0 }, stream.ReadDoubleArray());
            Assert.Equal(new[] { 7L, 8L }, stream.ReadLongArray());
            Assert.Equal(new[] { 1L, 2L }, stream.ReadLongArray());
            Assert.Equal(new[] { 3.0 }, stream.ReadDoubleArray());
            Assert.Equal(new List<string> { "x", "" }, stream.ReadStringList());
            Assert.Equal(new List<ushort> { 1, 2 }, stream.ReadUInt16List());
            Assert.Equal(new List<uint> { 3, 4 }, stream.ReadUInt32List());
            Assert.Equal(DataStatusType.Interpolated, stream.ReadStatus());
            Assert.Equal(new[] { DataStatusType.Sample, DataStatusType.Missing }, stream.ReadStatusArray());
            Assert.Equal(stream.Length, stream.Position);
        }

        [Fact]
        public void LengthPrefixBeyondTheStreamIsRejected()
        {
            using var stream = new MemoryStream();
            // The prefix claims 100 bytes, but only 1 follows. ReadByteArray must throw
            // InvalidDataException.
            stream.WriteInt32(100);
            stream.WriteByte(1);
            stream.Position = 0;
            Assert.Throws<InvalidDataException>(() => stream.ReadByteArray());
        }
    }
}
