/*
 * Converts a VirtualParameter to and from a binary stream, using the Version0 layout followed by
 * one extra string for the format override. Serialize and Deserialize share that implicit field
 * order, so each must change in step with the other. Because the new field comes last, every byte
 * before it matches the earlier layout field for field. The selector reports which entity type and
 * message version this class serves.
 */
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Messaging.Interface;
using PRIDETIX.SqlRace.Enumerators;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class VirtualParameterSerializerV1 : IStreamSerializer2<VirtualParameter>, ISelectableSerializer
    {
        #region IStreamSerializer2<VirtualParameter> methods

        /// <summary>
        /// Reads the same sequence as the Version0 reader, then the format override string, which
        /// is the only field that reader does not consume.
        /// </summary>
        public VirtualParameter Deserialize(Stream stream)
        {
            var identifier = stream.ReadString();
            var name = stream.ReadString();
            var description = stream.ReadString();
            var dataBitMask = stream.ReadUInt32();
            var errorBitMask = stream.ReadUInt32();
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
            var virtualParameterFunctionCode = stream.ReadString();
            var languageType = (LanguageType)stream.ReadByte();
            // Read last because Serialize writes it last, after the language byte.
            var formatOverride = stream.ReadString();

            // The offset follows the four limits in the constructor, unlike the stream order, so
            // arguments follow position, not read order.
            return new VirtualParameter(identifier, name, description, maximumValue, minimumValue, warningMaximumValue, warningMinimumValue, offsetValue,
                                        conversionFunctionName, dataBitMask, errorBitMask, virtualParameterFunctionCode, languageType, applicationName, groupIdentifiers)
            {
                BitShift = bitShift,
                Rda = rda,
                FormatOverride = formatOverride,
            };
        }

        /// <summary>
        /// Writes fields in the order Deserialize reads them. Description and FunctionCode fall
        /// back to an empty string when null, so those values come back empty rather than null.
        /// </summary>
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
            stream.WriteString(parameter.FunctionCode ?? string.Empty);
            // One byte holds the language type, so only enum values from 0 to 255 round-trip
            // intact.
            stream.WriteByte((byte)parameter.LanguageType);
            // Written after every field of the earlier layout, which leaves the shared prefix
            // unchanged.
            stream.WriteString(parameter.FormatOverride);
        }

        #endregion // IStreamSerializer2<VirtualParameter> methods

        #region ISelectableSerializer methods

        /// <summary>
        /// Supplies the key used to pick this serializer: the VirtualParameter entity type paired
        /// with the message version returned below.
        /// </summary>
        public SerializerSelector selector
        {
            get
            {
                return new SerializerSelector(
                                              MessageEntityType.VirtualParameter,
                                              MessageVersion.Version2);
            }
        }
        #endregion // ISelectableSerializer methods
    }
}
