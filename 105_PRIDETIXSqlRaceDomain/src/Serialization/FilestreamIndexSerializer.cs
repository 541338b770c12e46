/*
 * Converts a whole filestream index to and from a byte array by passing each entry through the
 * matching entry serializer. V0 stores entries one after another with no count and works out the
 * count from the array length, which depends on V0 entries having a fixed size. V1 writes the
 * entry count first and then reads exactly that many entries.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class FilestreamIndexSerializerV0 : ISerializer<FilestreamIndex>
    {
        /// <summary>
        /// The sum of a V0 entry's field sizes: 4+4+8+8+4+4+8.
        /// </summary>
        private const int IndexEntrySizeInBytes = 40;


        public FilestreamIndex Deserialize(byte[] indexData)
        {
            FilestreamIndex index = new FilestreamIndex();
            // Integer division drops any partial tail. For example, 85 bytes gives 2 entries and
            // the last 5 bytes are ignored.
            int entryCount = indexData.Length / IndexEntrySizeInBytes;

            FileStreamIndexEntrySerializerV0 serializer = new FileStreamIndexEntrySerializerV0();
            using (var memoryStream = new MemoryStream(indexData))
            {
                for (int i = 0; i < entryCount; i++)
                {
                    FileStreamIndexEntry entry = serializer.Deserialize(memoryStream);
                    index.AddIndexEntry(entry);
                }
            }

            return index;
        }

        public byte[] Serialize(FilestreamIndex index)
        {
            var serializer = new FileStreamIndexEntrySerializerV0();

            // The stream wraps a buffer of exactly Count times 40 bytes and cannot grow, so each
            // entry must write 40 bytes. An empty index gives an empty array.
            using (var memoryStream = new MemoryStream(new byte[index.IndexEntries.Count * IndexEntrySizeInBytes]))
            {
                foreach (var entry in index.IndexEntries.Values)
                {
                    serializer.Serialize(entry, memoryStream);
                }

                return memoryStream.ToArray();
            }
        }
    }

    internal class FilestreamIndexSerializerV1 : ISerializer<FilestreamIndex>
    {
        public FilestreamIndex Deserialize(byte[] indexData)
        {
            var serializer = new FileStreamIndexEntrySerializerV1();
            using (var memoryStream = new MemoryStream(indexData))
            {
                // The count prefix both sizes the new index and sets how many times the loop runs.
                int entryCount = memoryStream.ReadInt32();
                FilestreamIndex index = new FilestreamIndex(entryCount);

                for (int i = 0; i < entryCount; ++i)
                {
                    FileStreamIndexEntry entry = serializer.Deserialize(memoryStream);
                    index.AddIndexEntry(entry);
                }

                return index;
            }
        }

        public byte[] Serialize(FilestreamIndex index)
        {
            var serializer = new FileStreamIndexEntrySerializerV1();
            using (var memoryStream = SerializationMemoryStreamPool.GetStream())
            {
                memoryStream.WriteInt32(index.IndexEntries.Count);

                foreach (var entry in index.IndexEntries.Values)
                {
                    serializer.Serialize(entry, memoryStream);
                }

                return memoryStream.ToArray();
            }
        }
    }
}
