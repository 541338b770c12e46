/*
 * Writes and reads a Parameter as a fixed sequence of fields on a stream supplied by the caller,
 * in three layouts told apart by the message version in each selector. Version1 appends
 * FormatOverride after the Version0 fields, and Version2 appends a ByteOrder byte after that, so
 * earlier fields keep their positions across versions. Each Deserialize must read fields in
 * exactly the order its Serialize writes them, because fields are read by position and carry no
 * names. The stream is neither created nor disposed here.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Enumerators;
using PRIDETIX.SqlRace.Messaging.Interface;
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Handles the Version0 layout, which ends with the group identifiers and the channel ids.
    /// </summary>
    class ParameterSerializerV0 : IStreamSerializer2<Parameter>, ISelectableSerializer
    {
        public Parameter Deserialize(System.IO.Stream stream)
        {
            var identifier = stream.ReadString();
            var name = stream.ReadString();
            var description = stream.ReadString();
            var dataBitMask = stream.ReadUInt32();
            var errorBitMask = stream.ReadUInt32();
            // On the wire the offset comes before the limits, while the constructor takes maximum,
            // minimum, warning maximum, warning minimum and then offset. For example, offset 0.5
            // and then maximum 100 are read in that order, but are passed with 100 first and 0.5
            // last.
            var offset = stream.ReadDouble();
            var maximum = stream.ReadDouble();
            var minimum = stream.ReadDouble();
            var warningMaximum = stream.ReadDouble();
            var warningMinimum = stream.ReadDouble();
            var conversionFunctionName = stream.ReadString();
            var applicationName = stream.ReadString();
            var isRda = stream.ReadBoolean();
            var bitShift = stream.ReadInt16();
            var groupIdentifiers = stream.ReadStringList();
            var channelIds = stream.ReadUInt32List();

            // BitShift and Rda are not constructor arguments, so they are set through the
            // initializer after construction.
            return new Parameter(identifier, name, description, maximum, minimum, warningMaximum, 
                warningMinimum, offset, dataBitMask, errorBitMask, conversionFunctionName, 
                groupIdentifiers, channelIds.Cast<uint>().ToList(), applicationName)
            {
                BitShift = bitShift,
                Rda = isRda
            };
        }

        public void Serialize(Parameter parameter, System.IO.Stream stream)
        {
            stream.WriteString(parameter.Identifier);
            stream.WriteString(parameter.Name);
            // A null description is written as an empty string, so reading it back yields an empty
            // description rather than null.
            stream.WriteString(string.IsNullOrEmpty(parameter.Description) ? string.Empty : parameter.Description);
            stream.WriteUInt32(parameter.DataBitMask);
            stream.WriteUInt32(parameter.ErrorBitmask);
            stream.WriteDouble(parameter.OffsetValue);
            stream.WriteDouble(parameter.MaximumValue);
            stream.WriteDouble(parameter.MinimumValue);
            stream.WriteDouble(parameter.WarningMaximumValue);
            stream.WriteDouble(parameter.WarningMinimumValue);
            stream.WriteString(parameter.ConversionFunctionName);
            stream.WriteString(parameter.ApplicationName);
            stream.WriteBoolean(parameter.Rda);
            stream.WriteInt16(parameter.BitShift);
            stream.WriteStringList(parameter.GroupIdentifiers);
            stream.WriteUInt32List(parameter.ChannelIds.ToList());
        }

        public SerializerSelector selector
        {
            get
            {
                return new SerializerSelector(MessageEntityType.Parameter, MessageVersion.Version0);
            }
        }
    }

    /// <summary>
    /// Handles the Version1 layout: the Version0 fields in the same order, followed by one
    /// FormatOverride string.
    /// </summary>
    class ParameterSerializerV1 : IStreamSerializer2<Parameter>, ISelectableSerializer
    {
        public Parameter Deserialize(System.IO.Stream stream)
        {
            var identifier = stream.ReadString();
            var name = stream.ReadString();
            var description = stream.ReadString();
            var dataBitMask = stream.ReadUInt32();
            var errorBitMask = stream.ReadUInt32();
            var offset = stream.ReadDouble();
            var maximum = stream.ReadDouble();
            var minimum = stream.ReadDouble();
            var warningMaximum = stream.ReadDouble();
            var warningMinimum = stream.ReadDouble();
            var conversionFunctionName = stream.ReadString();
            var applicationName = stream.ReadString();
            var isRda = stream.ReadBoolean();
            var bitShift = stream.ReadInt16();
            var groupIdentifiers = stream.ReadStringList();
            var channelIds = stream.ReadUInt32List();
            // Read last because Serialize writes it last. Data written in the Version0 layout has
            // no such field and must go through the Version0 serializer.
            var formatOverride = stream.ReadString();

            return new Parameter(identifier, name, description, maximum, minimum, warningMaximum, 
                warningMinimum, offset, dataBitMask, errorBitMask, conversionFunctionName, 
                groupIdentifiers, channelIds.Cast<uint>().ToList(), applicationName)
            {
                BitShift = bitShift,
                Rda = isRda,
                FormatOverride = formatOverride
            };
        }

        public void Serialize(Parameter parameter, System.IO.Stream stream)
        {
            stream.WriteString(parameter.Identifier);
            stream.WriteString(parameter.Name);
            // Applies the same null-to-empty rule for the description as Version0. FormatOverride
            // at the end gets no such substitution and is passed to WriteString as it is.
            stream.WriteString(string.IsNullOrEmpty(parameter.Description) ? string.Empty : parameter.Description);
            stream.WriteUInt32(parameter.DataBitMask);
            stream.WriteUInt32(parameter.ErrorBitmask);
            stream.WriteDouble(parameter.OffsetValue);
            stream.WriteDouble(parameter.MaximumValue);
            stream.WriteDouble(parameter.MinimumValue);
            stream.WriteDouble(parameter.WarningMaximumValue);
            stream.WriteDouble(parameter.WarningMinimumValue);
            stream.WriteString(parameter.ConversionFunctionName);
            stream.WriteString(parameter.ApplicationName);
            stream.WriteBoolean(parameter.Rda);
            stream.WriteInt16(parameter.BitShift);
            stream.WriteStringList(parameter.GroupIdentifiers);
            stream.WriteUInt32List(parameter.ChannelIds.ToList());
            stream.WriteString(parameter.FormatOverride);
        }

        public SerializerSelector selector
        {
            get
            {
                return new SerializerSelector(MessageEntityType.Parameter, MessageVersion.Version1);
            }
        }
    }

    /// <summary>
    /// Handles the Version2 layout: the Version1 fields followed by a single ByteOrder byte.
    /// </summary>
    class ParameterSerializerV2 : IStreamSerializer2<Parameter>, ISelectableSerializer
    {
        public Parameter Deserialize(System.IO.Stream stream)
        {
            var identifier = stream.ReadString();
            var name = stream.ReadString();
            var description = stream.ReadString();
            var dataBitMask = stream.ReadUInt32();
            var errorBitMask = stream.ReadUInt32();
            var offset = stream.ReadDouble();
            var maximum = stream.ReadDouble();
            var minimum = stream.ReadDouble();
            var warningMaximum = stream.ReadDouble();
            var warningMinimum = stream.ReadDouble();
            var conversionFunctionName = stream.ReadString();
            var applicationName = stream.ReadString();
            var isRda = stream.ReadBoolean();
            var bitShift = stream.ReadInt16();
            var groupIdentifiers = stream.ReadStringList();
            // Group identifiers and channel ids are lists whose framing is left to the extension
            // methods, and they are read in the same order they are written.
            var channelIds = stream.ReadUInt32List();
            var formatOverride = stream.ReadString();
            // Stream.ReadByte returns an int from 0 to 255, or -1 at end of stream. The cast turns
            // it into a ByteOrderType value without checking that the value is defined.
            var byteOrder = (ByteOrderType)stream.ReadByte();

            // ByteOrder joins BitShift, Rda and FormatOverride as a property set in the
            // initializer rather than a constructor argument.
            return new Parameter(identifier, name, description, maximum, minimum, warningMaximum,
                warningMinimum, offset, dataBitMask, errorBitMask, conversionFunctionName,
                groupIdentifiers, channelIds.Cast<uint>().ToList(), applicationName)
            {
                BitShift = bitShift,
                Rda = isRda,
                FormatOverride = formatOverride,
                ByteOrder = byteOrder,
            };
        }

        public void Serialize(Parameter parameter, System.IO.Stream stream)
        {
            stream.WriteString(parameter.Identifier);
            stream.WriteString(parameter.Name);
            stream.WriteString(string.IsNullOrEmpty(parameter.Description) ? string.Empty : parameter.Description);
            stream.WriteUInt32(parameter.DataBitMask);
            stream.WriteUInt32(parameter.ErrorBitmask);
            stream.WriteDouble(parameter.OffsetValue);
            stream.WriteDouble(parameter.MaximumValue);
            stream.WriteDouble(parameter.MinimumValue);
            stream.WriteDouble(parameter.WarningMaximumValue);
            stream.WriteDouble(parameter.WarningMinimumValue);
            stream.WriteString(parameter.ConversionFunctionName);
            stream.WriteString(parameter.ApplicationName);
            stream.WriteBoolean(parameter.Rda);
            stream.WriteInt16(parameter.BitShift);
            stream.WriteStringList(parameter.GroupIdentifiers);
            stream.WriteUInt32List(parameter.ChannelIds.ToList());
            stream.WriteString(parameter.FormatOverride);
            // The enum is narrowed to one byte, so only values from 0 to 255 survive the round
            // trip.
            stream.WriteByte((byte)parameter.ByteOrder);
        }

        /// <summary>
        /// Each of the three classes reports Parameter with its own version, and that version is
        /// what separates the three layouts.
        /// </summary>
        public SerializerSelector selector
        {
            get
            {
                return new SerializerSelector(MessageEntityType.Parameter, MessageVersion.Version2);
            }
        }
    }
}
