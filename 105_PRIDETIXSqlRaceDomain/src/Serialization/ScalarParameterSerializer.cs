/*
 * Reads and writes a scalar parameter as a fixed sequence of fields on a stream, and reports
 * through selector which entity type and message version it handles. Deserialize must read fields
 * in exactly the order Serialize writes them: three strings, two 32-bit masks, five doubles, two
 * more strings, a flag, a 16-bit shift, a string list, a channel id list, another string and one
 * byte for the byte order. Any field added, removed or moved must change both methods together.
 */
using System.IO;
using System.Linq;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Enumerators;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class ScalarParameterSerializer : IStreamSerializer2<ScalarParameter>, ISelectableSerializer
    {
        public ScalarParameter Deserialize(Stream stream)
        {
            var identifier = stream.ReadString();
            var name = stream.ReadString();
            var description = stream.ReadString();
            var dataBitMask = stream.ReadUInt32();
            var errorBitmask = stream.ReadUInt32();
            var offsetValue = stream.ReadDouble();
            var maximumValue = stream.ReadDouble();
            var minimumValue = stream.ReadDouble();
            var warningMaximumValue = stream.ReadDouble();
            var warningMinimumValue = stream.ReadDouble();
            var conversionFunctionName = stream.ReadString();
            var applicationName = stream.ReadString();
            var rda = stream.ReadBoolean();
            var bitShift = stream.ReadInt16();
            var groupIdentifiers = stream.ReadStringList();
            var channelIds = stream.ReadUInt32List();
            var formatOverride = stream.ReadString();
            // The single byte written by Serialize is cast back to the enum.
            var byteOrder = (ByteOrderType)stream.ReadByte();
            
            // The constructor takes the limits before the offset and the masks after the doubles,
            // so the arguments are matched by name rather than read order. The four values the
            // constructor does not take are set through the initializer.
            return new ScalarParameter(identifier, name, description, maximumValue, minimumValue, warningMaximumValue, warningMinimumValue, offsetValue, dataBitMask, errorBitmask, conversionFunctionName, groupIdentifiers, channelIds, applicationName)
            {
                BitShift = bitShift,
                Rda = rda,
                FormatOverride = formatOverride,
                ByteOrder = byteOrder,
            };
        }

        public void Serialize(ScalarParameter parameter, Stream stream)
        {
            // Write to the stream
            stream.WriteString(parameter.Identifier);
            stream.WriteString(parameter.Name);
            // A null description is written as an empty string, so it reads back as empty rather
            // than null.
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
            // ToList copies the channel ids into a new list before they are written.
            stream.WriteUInt32List(parameter.ChannelIds.ToList());
            stream.WriteString(parameter.FormatOverride);
            stream.WriteByte((byte) parameter.ByteOrder);
        }

        /// <summary>
        /// Pairs this layout with ScalarParameter entities in message version 12.
        /// </summary>
        public SerializerSelector selector => new SerializerSelector(MessageEntityType.ScalarParameter, MessageVersion.Version12);
    }
}
