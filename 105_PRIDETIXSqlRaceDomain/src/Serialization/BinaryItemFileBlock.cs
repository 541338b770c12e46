/*
 * Writes one binary data item as a file block and reads such a block back into a session. After
 * the metadata, the block holds a 16-byte header of name length, data length and lap number, then
 * the UTF-8 name and the raw bytes; ProcessBlock reads the fields in the same order that Serialize
 * writes them.
 */
using System.IO;
using System.Text;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Repositories.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class BinaryItemFileBlock : FileBlockBase
    {
        public const ushort Version = 1;
        private readonly SessionDataItem item;
        private readonly IBinaryItemRepository<SessionDataItem> repository;

        public BinaryItemFileBlock(SessionDataItem sessionDataItem, IBinaryItemRepository<SessionDataItem> binaryItemRepository) : base(BlockType.BinaryItemData, Version)
        {
            item = sessionDataItem;
            repository = binaryItemRepository;
        }

        public void Serialize(Stream stream)
        {
            var itemData = repository.GetBinaryData(item);
            var nameAsData = Encoding.UTF8.GetBytes(item.Name);

            WriteMetaData(stream, GetBlockSizeInBytes(nameAsData, itemData));
            // Write variables that define the sizes of the next chunks of fields
            stream.WriteInt32(nameAsData.Length);
            stream.WriteInt64(itemData.Length);
            // Items that are not a LapDataItem get -1, which ProcessBlock treats as a session
            // item.
            stream.WriteInt32(item is LapDataItem ? ((LapDataItem)item).LapNumber : -1);

            stream.Write(nameAsData, 0, nameAsData.Length);
            stream.Write(itemData, 0, itemData.Length);
        }

        private static uint GetBlockSizeInBytes(byte[] nameAsData, byte[] itemData)
        {
            // The 16 bytes are the header: 4 + 8 + 4. For a 4-byte name and 100 bytes of data, the
            // size is 120.
            return (uint)(16 + nameAsData.Length + itemData.Length);
        }

        public static void ProcessBlock(Stream stream, Session session)
        {
            var nameAsDataLength = stream.ReadInt32();
            var binaryDataLength = stream.ReadInt64();
            var lapNumberValue = stream.ReadInt32();

            // Each length is checked before its array is allocated, so a corrupt header cannot ask
            // for a negative or oversized array.
            CheckLength(stream, nameAsDataLength);
            var nameAsData = new byte[nameAsDataLength];
            stream.ReadAtLeast(nameAsData, nameAsDataLength, throwOnEndOfStream: false);
            var itemName = Encoding.UTF8.GetString(nameAsData);

            CheckLength(stream, binaryDataLength);
            var itemValue = new byte[binaryDataLength];
            stream.ReadAtLeast(itemValue, (int)binaryDataLength, throwOnEndOfStream: false);

            // Only a positive lap number makes a lap item; 0 and the -1 written for session items
            // both add a session item.
            if (lapNumberValue > 0)
            {
                var lapItem = new LapDataItem((short)lapNumberValue, itemName, itemValue);
                session.Laps.LapItems.Add(lapItem);
            }
            else
            {
                var sessionItem = new SessionDataItem(itemName, itemValue);
                session.Items.Add(sessionItem);
            }
        }

        private static void CheckLength(Stream stream, long length)
        {
            // Example: with a stream length of 50 and a position of 20, a length of 40 exceeds the
            // 30 bytes left and throws; for a non-seekable stream this part of the check is
            // skipped.
            if (length < 0 || length > int.MaxValue || (stream.CanSeek && length > stream.Length - stream.Position))
            {
                throw new InvalidDataException("Binary item block length is out of range.");
            }
        }
    }
}
