/*
 * Reads and writes an EventDefinition on a caller-supplied stream. The fields are a 32-bit id, the
 * description, one priority byte, the list of conversion function names and the group name, in
 * that order. The selector property marks the class for EventDefinition entities at message
 * version 0.
 */
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Enumerators;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class BinaryEventDefinitionSerializer : IStreamSerializer2<EventDefinition>, ISelectableSerializer
    {
        public EventDefinition Deserialize(Stream stream)
        {
            var id = stream.ReadInt32();
            var description = stream.ReadString();
            // ReadByte returns an int that is cast straight to EventPriorityType, so the priority
            // travels as a single byte in both directions.
            var eventPriorityType = (EventPriorityType)stream.ReadByte();
            var functions = stream.ReadStringList();
            var groupName = stream.ReadString();
            return new EventDefinition(id, description, eventPriorityType, functions, groupName);
        }

        /// <summary>
        /// Fields are written in the order Deserialize reads them; reordering one side alone would
        /// misread every later field.
        /// </summary>
        public void Serialize(EventDefinition eventDefinition, Stream stream)
        {
            stream.WriteInt32(eventDefinition.EventDefinitionId);
            stream.WriteString(eventDefinition.Description);
            stream.WriteByte((byte)eventDefinition.Priority);
            stream.WriteStringList(eventDefinition.ConversionFunctionNames);
            stream.WriteString(eventDefinition.GroupName);
        }

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.EventDefinition, MessageVersion.Version0);
    }
}
