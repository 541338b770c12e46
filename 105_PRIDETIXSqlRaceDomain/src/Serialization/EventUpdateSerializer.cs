/*
 * Converts an EventUpdate to and from bytes. It writes the affected event's fields in the same
 * order as the event serializer, then one byte that holds the update type. Only byte-array methods
 * exist here, with no stream overload.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Repositories.Events;
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class EventUpdateSerializer : ISerializer<EventUpdate>
    {
        public EventUpdate Deserialize(byte[] data)
        {
            using (MemoryStream memoryStream = new MemoryStream(data))
            {
                var eventDefinitionKey = memoryStream.ReadInt32();
                var timeStamp = memoryStream.ReadInt64();
                var isEditable = memoryStream.ReadBoolean();
                var groupName = memoryStream.ReadString();
                var statusText = memoryStream.ReadString();
                var rawArray = memoryStream.ReadDoubleArray();
                // Stream.ReadByte returns an int, and the cast to byte narrows it back to the
                // single byte that Serialize wrote before it becomes the enum.
                var eventUpdateType = (EventUpdateType)(byte)memoryStream.ReadByte();

                return new EventUpdate(new Event(eventDefinitionKey, groupName, timeStamp, rawArray, isEditable, statusText), eventUpdateType);
            }
        }

        public byte[] Serialize(EventUpdate item)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                memoryStream.WriteInt32(item.EventAffected.EventDefinitionKey);
                memoryStream.WriteInt64(item.EventAffected.TimeStamp);
                memoryStream.WriteBoolean(item.EventAffected.IsEditable);
                memoryStream.WriteString(item.EventAffected.GroupName);
                memoryStream.WriteString(item.EventAffected.StatusText);
                memoryStream.WriteDoubleArray(item.EventAffected.RawData);
                // The update type is stored in one byte, so only enum values from 0 to 255 survive
                // the round trip.
                memoryStream.WriteByte((byte)item.EventUpdateType);

                return memoryStream.ToArray();
            }
        }
    }
}
