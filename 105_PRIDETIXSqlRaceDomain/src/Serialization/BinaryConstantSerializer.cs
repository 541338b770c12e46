/*
 * Converts a Constant to and from a byte array. The layout is four text fields (name, description,
 * units, format), then a one-byte type tag, then the value in a form chosen by that tag. Serialize
 * picks the tag from the value's runtime type through GetItemType, and Deserialize reads the same
 * tag back. Both switches must therefore keep the same cases and payload layouts. The selector
 * property marks the class for Constant entities at message version 0.
 */
using System;
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class BinaryConstantSerializer : ISerializer<Constant>, ISelectableSerializer
    {
        public Constant Deserialize(byte[] data)
        {
            using (var mem = new MemoryStream(data))
            {
                // Reads the four strings in the order Serialize writes them; changing either side
                // alone would shift every later field.
                var name = mem.ReadString();
                var description = mem.ReadString();
                var units = mem.ReadString();
                var format = mem.ReadString();
                object value = null;

                // ReadByte returns an int, which is narrowed to byte before the enum cast; a tag
                // that matches no case below leaves value null.
                var type = (ItemType) (byte) mem.ReadByte();

                switch (type)
                {
                    case ItemType.Bool:
                        // Convert.ToBoolean turns any nonzero byte into true, which matches
                        // Serialize writing 1 for true and 0 for false.
                        value = Convert.ToBoolean(mem.ReadByte());
                        break;
                    case ItemType.ByteArray:
                        value = mem.ReadByteArray();
                        break;
                    case ItemType.DateTime:
                        // Only ticks are stored, so the rebuilt DateTime has
                        // DateTimeKind.Unspecified whatever kind the original had.
                        value = new DateTime(mem.ReadInt64());
                        break;
                    case ItemType.Double:
                        // The double comes back from its raw 8 bytes in BitConverter's machine
                        // byte order, the same order Serialize writes with BitConverter.GetBytes.
                        var buff = new byte[8];
                        mem.ReadIntoBuffer(buff);
                        value = BitConverter.ToDouble(buff, 0);
                        break;
                    case ItemType.Long:
                        value = mem.ReadInt64();
                        break;
                    case ItemType.String:
                        value = mem.ReadString();
                        break;
                }

                return new Constant(name, value, description, units, format);
            }
        }

        public byte[] Serialize(Constant item)
        {
            byte[] bytes = null;

            using (var mem = new MemoryStream())
            {
                // A null Constant writes nothing, and the method returns null rather than an empty
                // array.
                if (item != null)
                {
                    // The tag is computed once so the same value decides both the tag byte and the
                    // payload branch below.
                    var type = GetItemType(item.Value);

                    mem.WriteString(item.Name);
                    mem.WriteString(item.Description);
                    mem.WriteString(item.Units);
                    mem.WriteString(item.Format);

                    mem.WriteByte((byte)type);

                    switch (type)
                    {
                        case ItemType.Bool:
                            mem.WriteByte(Convert.ToByte(item.Value));
                            break;
                        case ItemType.ByteArray:
                            mem.WriteByteArray((byte[])item.Value);
                            break;
                        case ItemType.DateTime:
                            mem.WriteInt64(((DateTime) item.Value).Ticks);
                            break;
                        case ItemType.Double:
                            var buff = BitConverter.GetBytes((double)item.Value);
                            mem.Write(buff, 0, buff.Length);
                            break;
                        case ItemType.Long:
                            mem.WriteInt64((long)item.Value);
                            break;
                        case ItemType.String:
                            mem.WriteString((string)item.Value);
                            break;
                    }

                    // The returned array is exactly the stream's length and holds every byte
                    // written above, from the first string to the end of the value.
                    bytes = new byte[mem.Length];

                    Buffer.BlockCopy(mem.ToArray(), 0, bytes, 0, (int) mem.Length);
                }
            }

            return bytes;
        }

        /// <summary>
        /// Tests long, double, bool, DateTime and byte[] in turn; any other value, null included,
        /// falls through to String.
        /// </summary>
        private static ItemType GetItemType(object item)
        {
            if (item is long)
                return ItemType.Long;

            if (item is double)
                return ItemType.Double;

            if (item is bool)
                return ItemType.Bool;

            if (item is DateTime)
                return ItemType.DateTime;

            if (item is byte[])
                return ItemType.ByteArray;

            return ItemType.String;
        }

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.Constant, MessageVersion.Version0);
    }
}
