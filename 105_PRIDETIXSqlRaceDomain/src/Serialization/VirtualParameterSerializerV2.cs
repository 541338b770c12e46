/*
 * Reads and writes a VirtualParameter as a fixed sequence of fields on a stream, using stream
 * extension helpers for each primitive. The selector ties this serializer to VirtualParameter
 * messages at Version3. Deserialize reads fields in exactly the order Serialize writes them. There
 * are no field tags or lengths, so any added, removed or reordered field must be changed in both
 * methods together.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Enumerators;
using PRIDETIX.SqlRace.Messaging.Interface;
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Encapsulates stream reading and writing of <see cref="VirtualParameter"/>.
    /// </summary>
    internal class VirtualParameterSerializerV2 : IStreamSerializer2<VirtualParameter>, ISelectableSerializer
    {
        /// <inheritdoc />
        public SerializerSelector selector => new SerializerSelector(MessageEntityType.VirtualParameter, MessageVersion.Version3);

        /// <inheritdoc />
        public VirtualParameter Deserialize(Stream stream)
        {
            // Reading is positional, so one field out of place shifts every value read after it.
            var identifier = stream.ReadString();
            var name = stream.ReadString();
            
            // A null description is written as an empty string, so it comes back as empty rather
            // than null.
            var description = stream.ReadString();

            var dataBitMask = stream.ReadUInt32();
            var errorBitMask = stream.ReadUInt32();

            // Offset is read before maximum and minimum to match the write order, even though the
            // constructor takes these values in a different order.
            var offset = stream.ReadDouble();
            var maximum = stream.ReadDouble();
            var minimum = stream.ReadDouble();
            var warningHighLimit = stream.ReadDouble();
            var warningLowLimit = stream.ReadDouble();
            var conversionFunctionName = stream.ReadString();
            var applicationName = stream.ReadString();
            var rda = stream.ReadBoolean();
            var bitShift = stream.ReadInt16();
            var groupIdentifiers = stream.ReadStringList();
            var functionCode = stream.ReadString();
            // Stream.ReadByte returns an int, -1 at end of stream, which this cast turns into an
            // undefined enum value rather than an error.
            var languageType = (LanguageType)stream.ReadByte();
            var formatOverride = stream.ReadString();
            var byteOrder = (ByteOrderType)stream.ReadByte();

            // BitShift, Rda, FormatOverride and ByteOrder are not constructor arguments, so they
            // are set in the initializer after construction.
            var virtualParameter = new VirtualParameter(identifier, name, description, maximum, minimum, warningHighLimit, warningLowLimit, offset, conversionFunctionName, dataBitMask, errorBitMask, functionCode, languageType, applicationName, groupIdentifiers)
            {
                BitShift = bitShift,
                Rda = rda,
                FormatOverride = formatOverride,
                ByteOrder = byteOrder
            };

            return virtualParameter;
        }

        /// <inheritdoc />
        public void Serialize(VirtualParameter parameter, Stream stream)
        {
            stream.WriteString(parameter.Identifier);
            stream.WriteString(parameter.Name);
            stream.WriteString(parameter.Description ?? string.Empty);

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
            // Only Description and FunctionCode are replaced with empty strings when null; the
            // other strings are passed as they are.
            stream.WriteString(parameter.FunctionCode ?? string.Empty);
            // Each enum is written as a single byte, so only underlying values from 0 to 255
            // round-trip unchanged.
            stream.WriteByte((byte)parameter.LanguageType);
            stream.WriteString(parameter.FormatOverride);
            stream.WriteByte((byte)parameter.ByteOrder);
        }
    }
}
