/*
 * Converts an Event to and from a fixed sequence of fields: definition key, timestamp, editable
 * flag, group name, status text and raw double array. The byte-array methods wrap the data in a
 * MemoryStream and make the same reads and writes as the Stream methods, so output from either
 * Serialize can be read by either Deserialize. The selector links this class to event data at
 * message version 0 for lookup through ISelectableSerializer.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Repositories.Events;
using PRIDETIX.SqlRace.Messaging.Interface;
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class EventSerializerV1 : ISerializer<Event>, IStreamSerializer2<Event>, ISelectableSerializer
    {
        public Event Deserialize(byte[] data)
        {
            using (MemoryStream memoryStream = new MemoryStream(data))
            {
                var eventDefinitionKey = memoryStream.ReadInt32();
                var timeStamp = memoryStream.ReadInt64();
                var isEditable = memoryStream.ReadBoolean();
                var groupName = memoryStream.ReadString();
                var statusText = memoryStream.ReadString();
                var rawArray = memoryStream.ReadDoubleArray();

                // The constructor takes group name before timestamp, which differs from the order
                // on the wire, so each argument is passed from the variable read above.
                return new Event(eventDefinitionKey, groupName, timeStamp, rawArray, isEditable, statusText);
            }
        }

        public byte[] Serialize(Event item)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                memoryStream.WriteInt32(item.EventDefinitionKey);
                memoryStream.WriteInt64(item.TimeStamp);
                memoryStream.WriteBoolean(item.IsEditable);
                memoryStream.WriteString(item.GroupName);
                memoryStream.WriteString(item.StatusText);
                memoryStream.WriteDoubleArray(item.RawData);

                return memoryStream.ToArray();
            }
        }

        public Event Deserialize(Stream stream)
        {
            // Reads from the stream's current position and stops just past the raw array, so
            // several events can be read one after another from one stream.
            var eventDefinitionKey = stream.ReadInt32();
            var timeStamp = stream.ReadInt64();
            var isEditable = stream.ReadBoolean();
            var groupName = stream.ReadString();
            var statusText = stream.ReadString();
            var rawArray = stream.ReadDoubleArray();

            return new Event(eventDefinitionKey, groupName, timeStamp, rawArray, isEditable, statusText);
        }

        public void Serialize(Event item, Stream stream)
        {
            stream.WriteInt32(item.EventDefinitionKey);
            stream.WriteInt64(item.TimeStamp);
            stream.WriteBoolean(item.IsEditable);
            stream.WriteString(item.GroupName);
            stream.WriteString(item.StatusText);
            stream.WriteDoubleArray(item.RawData);
        }

        /// <summary>
        /// A new selector is built each time this property is read.
        /// </summary>
        public SerializerSelector selector => new SerializerSelector(MessageEntityType.EventData,
            MessageVersion.Version0);
    }
}
