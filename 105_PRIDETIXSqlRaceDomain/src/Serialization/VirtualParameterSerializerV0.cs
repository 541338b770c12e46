/*
 * Converts a VirtualParameter to and from a flat binary stream, and tells a serializer lookup
 * which entity type and message version it handles. Serialize writes a fixed sequence of fields
 * and Deserialize reads the same sequence back. The two methods therefore share one implicit
 * layout, and any change to one must be made in the other too. The selector pairs the
 * VirtualParameter entity type with Version0.
 */
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Messaging.Interface;
using PRIDETIX.SqlRace.Enumerators;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class VirtualParameterSerializerV0 : IStreamSerializer2<VirtualParameter>, ISelectableSerializer
    {
        #region IStreamSerializer2<VirtualParameter> methods

        /// <summary>
        /// Reads fields in the same order Serialize writes them: three strings, two 32-bit masks,
        /// five doubles starting with the offset, two strings, a boolean, a 16-bit shift, a string
        /// list, the function code and a single language byte.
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
            // The language type takes one byte, so only enum values from 0 to 255 come back
            // intact.
            var languageType = (LanguageType) stream.ReadByte();

            // The constructor takes the offset after the four limits, unlike the stream order, so
            // arguments are matched by position here rather than by read order.
            return new VirtualParameter(identifier, name, description, maximumValue, minimumValue,  warningMaximumValue, warningMinimumValue, offsetValue, 
                                        conversionFunctionName, dataBitMask, errorBitMask, virtualParameterFunctionCode, languageType, applicationName, groupIdentifiers)
                                    {
                                        BitShift = bitShift,
                                        Rda = rda
                                    };
        }

        /// <summary>
        /// Writes the layout that Deserialize expects. Reordering or adding a field here without
        /// the same change there makes streams unreadable by the matching reader.
        /// </summary>
        public void Serialize(VirtualParameter parameter, Stream stream)
        {
            stream.WriteString(parameter.Identifier);
            stream.WriteString(parameter.Name);
            // A null description is written as an empty string, so after a round trip it comes
            // back empty rather than null. The function code below is handled the same way.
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
            // The cast keeps only the low eight bits of the enum value, which is why the reader
            // turns a single byte back into the enum.
            stream.WriteByte((byte) parameter.LanguageType);
        }

        #endregion // IStreamSerializer2<VirtualParameter> methods

        #region ISelectableSerializer methods

        /// <summary>
        /// Gives the key that the serializer lookup matches on: the VirtualParameter entity type
        /// with Version0.
        /// </summary>
        public SerializerSelector selector 
        { 
            get
            {
                return new SerializerSelector(
                                              MessageEntityType.VirtualParameter,
                                              MessageVersion.Version0);
            }
        }
        #endregion // ISelectableSerializer methods
    }
}
