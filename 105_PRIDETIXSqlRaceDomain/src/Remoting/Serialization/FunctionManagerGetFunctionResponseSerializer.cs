/*
 * Converts a response message carrying one function definition to and from a flat byte array for
 * remoting. Serialize writes the message key and then the definition, and nested static helpers
 * write each output target and each of its output parameters inline. Deserialize reads the same
 * layout back in the same order using mirror-image readers. The only framing is the count written
 * before each list, so each writer and its matching reader must keep identical field order and
 * types. The selector and every produced DataMessage both report the same MessageVersion, which
 * ties this layout to that version.
 */
using System.Collections.Generic;
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Enumerators;
using PRIDETIX.SqlRace.Functions.Interfaces;
using PRIDETIX.SqlRace.Functions.Interfaces.Enums;
using PRIDETIX.SqlRace.Functions.Types;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    /// <summary>
    /// Holds no instance state: the helpers are static and the instance members are the
    /// Serialize/Deserialize pair, the selector and the version, so one instance can serve any
    /// number of calls.
    /// </summary>
    internal sealed class FunctionManagerGetFunctionResponseSerializer : IMessageSerializer, ISelectableSerializer
    {
        /// <summary>
        /// Serializes the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        public DataMessage Serialize(MessageBase message)
        {
            // The cast throws InvalidCastException for any other MessageBase subtype, so this
            // serializer may only be handed responses of this exact type.
            var messageConversionsStarted = (FunctionManagerGetFunctionMessageResponse)message;
            using (var memoryStream = new MemoryStream())
            {
                // The key goes first because Deserialize reads and discards exactly one Guid
                // before the definition; dropping it on either side would shift every later field.
                memoryStream.WriteGuid(message.MessageKey);

                SerialiseFunctionDefinition(memoryStream, messageConversionsStarted.FunctionDefinition);

                // The version passed here is the same property the selector reports, so a message
                // is tagged with the version this layout belongs to.
                return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, memoryStream.ToArray());
            }
        }

        /// <summary>
        /// Writes the definition as a fixed sequence of primitives with no field tags, so this
        /// order must match DeserializeFunctionDefinition one field at a time; adding, removing or
        /// reordering a field on one side only makes every following read misaligned.
        /// </summary>
        internal static void SerialiseFunctionDefinition(MemoryStream memoryStream, IFunctionDefinition functionDefinition)
        {
            var channelList = functionDefinition.ChannelIds;

            // A null channel list is written as count 0, and the reader turns it into an empty
            // list; for example, null becomes an empty list, while {5, 9} is written as 2, 5, 9
            // and read back as [5, 9].
            if (functionDefinition.ChannelIds == null)
            {
                memoryStream.WriteInt32(0);
            }
            else
            {
                memoryStream.WriteInt32(functionDefinition.ChannelIds.Count);
                foreach (var channel in channelList)
                {
                    memoryStream.WriteUInt32(channel);
                }
            }

            memoryStream.WriteString(functionDefinition.ConversionFunctionName);
            memoryStream.WriteUInt32(functionDefinition.DataBitMask);
            memoryStream.WriteString(functionDefinition.Description);
            memoryStream.WriteDouble(functionDefinition.DisplayMax);
            memoryStream.WriteDouble(functionDefinition.DisplayMin);
            memoryStream.WriteUInt32(functionDefinition.ErrorBitMask);
            memoryStream.WriteString(functionDefinition.Format);
            memoryStream.WriteGuid(functionDefinition.Id);
            memoryStream.WriteString(functionDefinition.Identifier);
            memoryStream.WriteBoolean(functionDefinition.IsAvailable);
            memoryStream.WriteBoolean(functionDefinition.IsValid);
            memoryStream.WriteInt32(functionDefinition.Layer);
            memoryStream.WriteString(functionDefinition.Location);
            memoryStream.WriteString(functionDefinition.Name);
            memoryStream.WriteDouble(functionDefinition.OffsetValue);
            // The count tells the reader how many target records follow; each target is variable
            // length because it holds its own parameter list, so the count is the only way to know
            // where the targets end.
            memoryStream.WriteInt32(functionDefinition.OutputTargets.Count);

            foreach (var outputTarget in functionDefinition.OutputTargets)
            {
                SerialiseOutputTarget(memoryStream, outputTarget);
            }

            // The enum is written as its underlying int, and the reader casts it back, so both
            // sides rely on the enum's numeric values staying the same.
            memoryStream.WriteInt32((int)functionDefinition.Type);
            memoryStream.WriteString(functionDefinition.Units);
            memoryStream.WriteDouble(functionDefinition.WarningMax);
            memoryStream.WriteDouble(functionDefinition.WarningMin);
        }

        /// <summary>
        /// A target is written as the connection string, identifier and key, then a counted list of
        /// parameters, and finally its type; DeserializeOutputTarget reads it in exactly this
        /// order.
        /// </summary>
        private static void SerialiseOutputTarget(MemoryStream memoryStream, FunctionDefinitionOutputTarget functionDefinitionOutputTarget)
        {
            memoryStream.WriteString(functionDefinitionOutputTarget.ConnectionString);
            memoryStream.WriteString(functionDefinitionOutputTarget.Identifier);
            memoryStream.WriteGuid(functionDefinitionOutputTarget.Key);
            memoryStream.WriteInt32(functionDefinitionOutputTarget.OutputParameters.Count);
            foreach (var outputParameter in functionDefinitionOutputTarget.OutputParameters)
            {
                SerialiseOutputParameter(memoryStream, outputParameter);
            }
            memoryStream.WriteInt32((int)functionDefinitionOutputTarget.Type);
        }

        private static void SerialiseOutputParameter(MemoryStream memoryStream, FunctionDefinitionOutputParameter functionDefinitionOutputParameter)
        {
            memoryStream.WriteString(functionDefinitionOutputParameter.ApplicationName);
            memoryStream.WriteInt16(functionDefinitionOutputParameter.BitShift);
            memoryStream.WriteInt32((int)functionDefinitionOutputParameter.ByteOrder);

            // As with the definition's channel list, null is written as count 0 and comes back as
            // an empty list, not null.
            if (functionDefinitionOutputParameter.ChannelIdList == null)
            {
                memoryStream.WriteInt32(0);
            }
            else
            {
                memoryStream.WriteInt32(functionDefinitionOutputParameter.ChannelIdList.Count);
                foreach (var channel in functionDefinitionOutputParameter.ChannelIdList) 
                {
                    memoryStream.WriteUInt32(channel);
                }
            }

            memoryStream.WriteString(functionDefinitionOutputParameter.ConversionFunctionName);
            memoryStream.WriteUInt32(functionDefinitionOutputParameter.DataBitMask);
            memoryStream.WriteString(functionDefinitionOutputParameter.Description);
            memoryStream.WriteDouble(functionDefinitionOutputParameter.DisplayMax);
            memoryStream.WriteDouble(functionDefinitionOutputParameter.DisplayMin);
            memoryStream.WriteDouble(functionDefinitionOutputParameter.DisplayWarningMax);
            memoryStream.WriteDouble(functionDefinitionOutputParameter.DisplayWarningMin);
            memoryStream.WriteUInt32(functionDefinitionOutputParameter.ErrorBitmask);
            memoryStream.WriteString(functionDefinitionOutputParameter.FormatOverride);
            memoryStream.WriteString(functionDefinitionOutputParameter.Identifier);
            memoryStream.WriteBoolean(functionDefinitionOutputParameter.Interpolate);
            memoryStream.WriteString(functionDefinitionOutputParameter.Name);
            memoryStream.WriteDouble(functionDefinitionOutputParameter.OffsetValue);
            memoryStream.WriteBoolean(functionDefinitionOutputParameter.Rda);
            memoryStream.WriteDouble(functionDefinitionOutputParameter.Value);
        }

        /// <summary>
        /// Deserializes the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        public MessageBase Deserialize(DataMessage data)
        {
            // The stream wraps the received byte array, and the reads below advance its position
            // in the exact order the Serialize helpers wrote the fields.
            using (var memoryStream = new MemoryStream(data.Message))
            {
                // The key is read only to move the position past it; its value is discarded and
                // not passed to the rebuilt response.
                memoryStream.ReadGuid();
                return new FunctionManagerGetFunctionMessageResponse(DeserializeFunctionDefinition(memoryStream));
            }

        }

        internal static FunctionDefinition DeserializeFunctionDefinition(MemoryStream memoryStream)
        {
            var result = new FunctionDefinition();

            var channelIdList = new List<uint>();
            // A count of 0, or any negative value, skips the loop and leaves an empty list, so
            // ChannelIds is never null after deserialization even when it was null before
            // serializing.
            var channelListCount = memoryStream.ReadInt32();
            for (var i = 0; i < channelListCount; i++)
            {
                channelIdList.Add(memoryStream.ReadUInt32());
            }

            result.ChannelIds = channelIdList;
            result.ConversionFunctionName = memoryStream.ReadString();
            result.DataBitMask = memoryStream.ReadUInt32();
            result.Description = memoryStream.ReadString();
            result.DisplayMax = memoryStream.ReadDouble();
            result.DisplayMin = memoryStream.ReadDouble();
            result.ErrorBitMask = memoryStream.ReadUInt32();
            result.Format = memoryStream.ReadString();
            result.Id = memoryStream.ReadGuid();
            result.Identifier = memoryStream.ReadString(); 
            result.IsAvailable = memoryStream.ReadBoolean();
            result.IsValid = memoryStream.ReadBoolean();
            result.Layer = memoryStream.ReadInt32();
            result.Location = memoryStream.ReadString();
            result.Name = memoryStream.ReadString();
            result.OffsetValue = memoryStream.ReadDouble();

            // This count prefix was written from OutputTargets.Count, and each iteration consumes
            // one whole target record, including that target's nested parameters.
            var outputListCount = memoryStream.ReadInt32();
            var outputs = new List<FunctionDefinitionOutputTarget>();
            for (var i = 0; i < outputListCount; i++)
            {
                outputs.Add(DeserializeOutputTarget(memoryStream));
            }           
   
            result.OutputTargets = outputs;                      
            // The int is cast straight to FunctionType without a range check, so an unknown number
            // becomes an undefined enum value rather than an error.
            result.Type = (FunctionType)memoryStream.ReadInt32();
            result.Units = memoryStream.ReadString();
            result.WarningMax = memoryStream.ReadDouble();
            result.WarningMin = memoryStream.ReadDouble();

            return result;
        }

        /// <summary>
        /// Mirrors SerialiseOutputTarget: it reads the three scalar fields, then the counted
        /// parameter list, then the type, which comes after the parameters because that is where
        /// the writer put it.
        /// </summary>
        private static FunctionDefinitionOutputTarget DeserializeOutputTarget(MemoryStream memoryStream)
        {
            var result = new FunctionDefinitionOutputTarget();

            result.ConnectionString = memoryStream.ReadString();
            result.Identifier = memoryStream.ReadString();
            result.Key = memoryStream.ReadGuid();

            var outputListCount = memoryStream.ReadInt32();
            var outputs = new List<FunctionDefinitionOutputParameter>();
            for (var i = 0; i < outputListCount; i++)
            {
                outputs.Add(DeserializeOutputParameter(memoryStream));
            }

            result.OutputParameters = outputs;
            result.Type = (OutputType) memoryStream.ReadInt32();

            return result;
        }

        /// <summary>
        /// Mirrors SerialiseOutputParameter field by field; BitShift is read as Int16 and ByteOrder
        /// as Int32 because those are the widths the writer used.
        /// </summary>
        private static FunctionDefinitionOutputParameter DeserializeOutputParameter(MemoryStream memoryStream)
        {
            var result = new FunctionDefinitionOutputParameter();

            result.ApplicationName = memoryStream.ReadString();
            result.BitShift = memoryStream.ReadInt16();
            result.ByteOrder = (ByteOrderType) memoryStream.ReadInt32();

            var channelListCount = memoryStream.ReadInt32();
            // The list is created before the count loop runs, so ChannelIdList is always non-null
            // afterwards, even for a count of 0.
            result.ChannelIdList = new List<uint>();
            for (var i = 0; i < channelListCount; i++)
            {
                result.ChannelIdList.Add(memoryStream.ReadUInt32());
            }

            result.ConversionFunctionName = memoryStream.ReadString();
            result.DataBitMask = memoryStream.ReadUInt32();
            result.Description = memoryStream.ReadString();
            result.DisplayMax = memoryStream.ReadDouble();
            result.DisplayMin = memoryStream.ReadDouble();
            result.DisplayWarningMax = memoryStream.ReadDouble();
            result.DisplayWarningMin = memoryStream.ReadDouble();
            result.ErrorBitmask = memoryStream.ReadUInt32();
            result.FormatOverride = memoryStream.ReadString();
            result.Identifier = memoryStream.ReadString();
            result.Interpolate = memoryStream.ReadBoolean();
            result.Name = memoryStream.ReadString();
            result.OffsetValue = memoryStream.ReadDouble();
            result.Rda = memoryStream.ReadBoolean();
            result.Value = memoryStream.ReadDouble();

            return result;
        }

        /// <summary>
        /// Gets the selector.
        /// </summary>
        /// <value>The selector.</value>
        public SerializerSelector selector
        {
            // A new selector is built on every access, pairing the message entity type with the
            // same MessageVersion that Serialize stamps on its output.
            get { return new SerializerSelector(MessageEntityType.FunctionManagerGetFunctionResponse, MessageVersion); }
        }
        
        /// <summary>
        /// Changing this value changes both the selector and the version on every serialized
        /// message, so it should move only together with a matching change to the field layout
        /// above.
        /// </summary>
        public MessageVersion MessageVersion => MessageVersion.Version7;
    }
}
