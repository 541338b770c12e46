/*
 * Converts a lap constant to and from a byte array: name, 16-bit lap number, description, units
 * and format, then a one-byte type tag and the value in the encoding that tag names. Serialize
 * picks the tag from the runtime type of the value through GetItemType, and Deserialize switches
 * on the same tag. The field order and the encoding for each tag must therefore stay in step
 * across both methods. The selector pairs this layout with the LapConstant entity at message
 * version 0.
 */
using System;
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Serialization;

internal class BinaryLapConstantSerializer : ISerializer<LapConstant>, ISelectableSerializer
{
    public LapConstant Deserialize(byte[] data)
    {
        using (var stream = new MemoryStream(data))
        {
            // Fields are read in exactly the order Serialize writes them, so reordering either
            // side shifts every later field.
            var name = stream.ReadString();
            var lapNumber = stream.ReadInt16();
            var description = stream.ReadString();
            var units = stream.ReadString();
            var format = stream.ReadString();

            object? value = null;

            // The tag byte decides how the value bytes are decoded; a tag that matches no case
            // reads nothing more and leaves value null.
            var itemType = (ItemType)(byte)stream.ReadByte();

            switch (itemType)
            {
                case ItemType.Bool:
                {
                    // ReadByte returns an int, and Convert.ToBoolean maps any nonzero value to
                    // true, so 1 reads back as true and 0 as false.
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
                    // Only the tick count is stored, so the rebuilt DateTime has
                    // DateTimeKind.Unspecified whatever kind was written.
                    value = new DateTime(stream.ReadInt64());

                    break;
                }

                case ItemType.Double:
                {
                    // A double is eight raw bytes in BitConverter's platform byte order, the same
                    // order GetBytes produces in Serialize.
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

            return new LapConstant(lapNumber, name, value, description, units, format);
        }
    }

    public byte[] Serialize(LapConstant item)
    {
        byte[] bytes = null;

        using (var stream = new MemoryStream())
        {
            // A null item skips all writing, and the method returns null rather than an empty
            // array.
            if (item != null)
            {
                var itemType = GetItemType(item.Value);

                stream.WriteString(item.Name);
                stream.WriteInt16(item.LapNumber);
                stream.WriteString(item.Description);
                stream.WriteString(item.Units);
                stream.WriteString(item.Format);

                // The tag follows the text fields, so Deserialize reads those fields before it
                // decides how to decode the value.
                stream.WriteByte((byte)itemType);

                switch (itemType)
                {
                    case ItemType.Bool:
                    {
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
                        var valueBytes = BitConverter.GetBytes((double)item.Value);

                        stream.Write(valueBytes, 0, valueBytes.Length);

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

                // The copy is exactly stream.Length bytes, the same content ToArray returns.
                bytes = new byte[stream.Length];

                Buffer.BlockCopy(stream.ToArray(), 0, bytes, 0, (int)stream.Length);
            }
        }

        return bytes;
    }

    /// <summary>
    /// Tests run in the order long, double, bool, DateTime, byte[]; any other value, null included,
    /// is tagged String. An int, for example, is not a long, so it falls through to String.
    /// </summary>
    static ItemType GetItemType(object? item)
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
    /// Tags this layout as LapConstant at version 0 so it can be chosen for matching messages.
    /// </summary>
    public SerializerSelector selector
        => new SerializerSelector(MessageEntityType.LapConstant, MessageVersion.Version0);
}
