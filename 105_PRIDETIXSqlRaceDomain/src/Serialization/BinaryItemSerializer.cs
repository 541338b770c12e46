/*
 * Converts one named session data item to and from bytes: the name string, one type byte, then a
 * value whose encoding depends on that type. On export the type byte is chosen from the value's
 * runtime type, and on import it alone decides how the following bytes are read, so the two
 * switches must cover the same cases with the same encodings. The selector property states which
 * message entity type and version this serializer handles.
 */
using System;
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class BinaryItemSerializer: ISerializer<SessionDataItem>,ISelectableSerializer
    {
        /// <summary>
        /// Reads the name, then the type byte, then the value. A type byte that matches no case
        /// leaves the value null instead of throwing.
        /// </summary>
        public SessionDataItem Deserialize(byte[] data)
        {
            string name;
            object value = null;
            using (var stream = new MemoryStream(data))
            {
                name = stream.ReadString();
                var type = (ItemType)(byte)stream.ReadByte();

                switch (type)
                {
                    case ItemType.Bool:
                        // Any nonzero byte becomes true.
                        value = Convert.ToBoolean((byte)stream.ReadByte());
                        break;
                    case ItemType.ByteArray:
                        value = stream.ReadByteArray();
                        break;
                    case ItemType.DateTime:
                        // Only the ticks are stored, so Kind is not kept; for example, a UTC time
                        // comes back with the same ticks but Unspecified kind.
                        value = new DateTime(stream.ReadInt64());
                        break;
                    case ItemType.Double:
                        {
                            // Eight raw bytes in BitConverter's machine byte order, matching how
                            // the writer produced them.
                            var buffer = new byte[8];
                            stream.ReadIntoBuffer(buffer);
                            value = BitConverter.ToDouble(buffer, 0);
                        }
                        break;
                    case ItemType.Long:
                        value = stream.ReadInt64();
                        break;
                    case ItemType.String:
                        value = stream.ReadString();
                        break;
                }
            }

            return new SessionDataItem(name, value);
        }

        /// <summary>
        /// Returns null for a null item; otherwise returns the name, the type byte and the value as
        /// encoded by the switch.
        /// </summary>
        public byte[] Serialize(SessionDataItem item)
        {
            byte[] buffer = null;
            using (var writer = new MemoryStream())
            {
                if (item != null)
                {
                    var type = GetItemType(item.Value);
                    writer.WriteString(item.Name);
                    writer.WriteByte((byte)type);
                    switch (type)
                    {
                        case ItemType.Bool:
                            // True is written as 1 and false as 0.
                            writer.WriteByte(Convert.ToByte((bool)item.Value));
                            break;
                        case ItemType.ByteArray:
                            writer.WriteByteArray((byte[])item.Value);
                            break;
                        case ItemType.DateTime:
                            writer.WriteInt64(((DateTime)item.Value).Ticks);
                            break;
                        case ItemType.Double:
                        {
                            var bytes = BitConverter.GetBytes((double)item.Value);
                            writer.Write(bytes, 0, bytes.Length);
                            break;
                        }
                        case ItemType.Long:
                            writer.WriteInt64((long)item.Value);
                            break;
                        case ItemType.String:
                            writer.WriteString((string)item.Value);
                            break;
                    }
                    // Copies the stream contents into an array sized to exactly the number of
                    // bytes written.
                    buffer = new byte[writer.Length];
                    Buffer.BlockCopy(writer.ToArray(), 0, buffer, 0, (int)writer.Length);
                }
            }
            return buffer;
        }

        /// <summary>
        /// The checks run in a fixed order, and a value that matches none of them, such as a boxed
        /// int, is classed as String, so the writer then casts that value to string.
        /// </summary>
        private static ItemType GetItemType(object item)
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
        /// A new selector is built on each read, marking this serializer for SessionDataItem
        /// messages at version 0.
        /// </summary>
        public SerializerSelector selector { get { return new SerializerSelector(MessageEntityType.SessionDataItem, MessageVersion.Version0); } }
    }
}
