/*
 * Converts a lap data item to and from bytes: name, 16-bit lap number, a one-byte type tag, then
 * the value in the encoding the tag names. The layout is the lap constant layout without
 * description, units and format. GetItemType chooses the tag when writing, and the Deserialize
 * switch decodes by it, so both switches must keep the same cases and encodings.
 */
using System;
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class BinaryLapItemSerializer : ISerializer<LapDataItem>, ISelectableSerializer
    {
        public LapDataItem Deserialize(byte[] data)
        {
            // The locals are declared outside the using block so the item can be built after the
            // stream is disposed; all reads finish inside the block.
            string name;
            short lapNumber;
            object? value = null;

            using (var stream = new MemoryStream(data))
            {
                name = stream.ReadString();
                lapNumber = stream.ReadInt16();

                // An unknown tag matches no case, so value stays null and the item is built with a
                // null value.
                var itemType = (ItemType)(byte)stream.ReadByte();

                switch (itemType)
                {
                    case ItemType.Bool:
                    {
                        // Any nonzero byte gives true.
                        value = Convert.ToBoolean(stream.ReadByte());

                        break;
                    }

                    case ItemType.ByteArray:
                    {
                        value = stream.ReadByteArray();

                        break;
                    }

                    case ItemType.DateTime:
                    {
                        // The Int64 is a tick count; the DateTime kind is not stored, so the value
                        // comes back as Unspecified.
                        value = new DateTime(stream.ReadInt64());

                        break;
                    }

                    case ItemType.Double:
                    {
                        // Eight bytes are read raw and decoded by BitConverter, which uses the
                        // same byte order as the GetBytes call in Serialize.
                        var buffer = new byte[8];

                        stream.ReadIntoBuffer(buffer);

                        value = BitConverter.ToDouble(buffer, 0);

                        break;
                    }

                    case ItemType.Long:
                    {
                        value = stream.ReadInt64();

                        break;
                    }

                    case ItemType.String:
                    {
                        value = stream.ReadString();

                        break;
                    }
                }
            }

            return new LapDataItem(lapNumber, name, value);
        }

        public byte[] Serialize(LapDataItem item)
        {
            byte[] bytes = null;

            using (var stream = new MemoryStream())
            {
                // For a null item nothing is written, and null is returned.
                if (item != null)
                {
                    var itemType = GetItemType(item.Value);

                    stream.WriteString(item.Name);
                    stream.WriteInt16(item.LapNumber);

                    // The write order here is name, lap number, tag, value; Deserialize reads in
                    // the same order.
                    stream.WriteByte((byte)itemType);

                    switch (itemType)
                    {
                        case ItemType.Bool:
                        {
                            // true is written as 1 and false as 0.
                            stream.WriteByte(Convert.ToByte((bool)item.Value));

                            break;
                        }

                        case ItemType.ByteArray:
                        {
                            stream.WriteByteArray((byte[])item.Value);

                            break;
                        }

                        case ItemType.DateTime:
                        {
                            stream.WriteInt64(((DateTime)item.Value).Ticks);

                            break;
                        }

                        case ItemType.Double:
                        {
                            // A double becomes eight bytes; for example, 1.0 is the IEEE 754
                            // pattern 0x3FF0000000000000 laid out in platform byte order.
                            var bytesValue = BitConverter.GetBytes((double)item.Value);

                            stream.Write(bytesValue, 0, bytesValue.Length);

                            break;
                        }

                        case ItemType.Long:
                        {
                            stream.WriteInt64((long)item.Value);

                            break;
                        }

                        case ItemType.String:
                        {
                            stream.WriteString((string)item.Value);

                            break;
                        }
                    }

                    // Copies exactly the stream's written length into a new array.
                    bytes = new byte[stream.Length];

                    Buffer.BlockCopy(stream.ToArray(), 0, bytes, 0, (int)stream.Length);
                }
            }

            return bytes;
        }

        /// <summary>
        /// The first match wins, in the order long, double, bool, DateTime, byte[]; anything else,
        /// null included, is tagged String.
        /// </summary>
        private static ItemType GetItemType(object? item)
        {
            if (item is long)
            {
                return ItemType.Long;
            }

            if (item is double)
            {
                return ItemType.Double;
            }

            if (item is bool)
            {
                return ItemType.Bool;
            }

            if (item is DateTime)
            {
                return ItemType.DateTime;
            }

            if (item is byte[])
            {
                return ItemType.ByteArray;
            }

            return ItemType.String;
        }

        /// <summary>
        /// Registers this layout under LapDataItem at version 0.
        /// </summary>
        public SerializerSelector selector
            => new SerializerSelector(MessageEntityType.LapDataItem, MessageVersion.Version0);
    }
}
