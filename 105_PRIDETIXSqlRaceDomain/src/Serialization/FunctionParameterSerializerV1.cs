/*
 * Converts a FunctionParameter to and from a stream as a fixed sequence of text, numeric, flag,
 * list and byte fields, ending with the function instance identifier as a GUID string. Identifier
 * and name are read first because the constructor needs them. The rest are read inside an object
 * initializer, whose assignments run in the order written and so match the order in Serialize. The
 * selector registers the class for function parameters at message version 0.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Enumerators;
using PRIDETIX.SqlRace.Messaging.Interface;
using System;
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal sealed class FunctionParameterSerializerV1 : IStreamSerializer2<FunctionParameter>, ISelectableSerializer
    {
        public FunctionParameter Deserialize(Stream stream)
        {
            // Only OutOfMemoryException is caught, and it returns null, so callers must handle a
            // null parameter; other read or parse errors propagate.
            try
            {
                string identifier = stream.ReadString();
                string name = stream.ReadString();

                return new FunctionParameter(identifier, name)
                {
                    Description = stream.ReadString(),
                    DataBitMask = stream.ReadUInt32(),
                    ErrorBitmask = stream.ReadUInt32(),
                    OffsetValue = stream.ReadDouble(),
                    MaximumValue = stream.ReadDouble(),
                    MinimumValue = stream.ReadDouble(),
                    WarningMaximumValue = stream.ReadDouble(),
                    WarningMinimumValue = stream.ReadDouble(),
                    ConversionFunctionName = stream.ReadString(),
                    ApplicationName = stream.ReadString(),
                    Rda = stream.ReadBoolean(),
                    BitShift = stream.ReadInt16(),
                    GroupIdentifiers = stream.ReadStringList(),
                    FormatOverride = stream.ReadString(),
                    ByteOrder = (ByteOrderType)stream.ReadByte(),
                    FunctionInstanceIdentifier = Guid.Parse(stream.ReadString())
                };
            }
            catch (OutOfMemoryException)
            {
                return null;
            }
        }

        public void Serialize(FunctionParameter parameter, Stream stream)
        {
            stream.WriteString(parameter.Identifier);
            stream.WriteString(parameter.Name);
            // Null and empty descriptions are both written as an empty string, so a null
            // Description comes back as empty.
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
            stream.WriteString(parameter.FormatOverride);
            // ByteOrder is stored in one byte and read back with Stream.ReadByte.
            stream.WriteByte((byte)parameter.ByteOrder);
            // ToString gives the standard hyphenated form, which Guid.Parse in Deserialize
            // accepts; malformed text there throws a FormatException.
            stream.WriteString(parameter.FunctionInstanceIdentifier.ToString());
        }

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.FunctionParameter, MessageVersion.Version0);
    }
}
