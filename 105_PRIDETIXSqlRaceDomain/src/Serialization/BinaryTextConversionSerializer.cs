using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Text conversion layout: name, units, format, default text, then the count of entries and
    /// each value with its text.
    /// </summary>
    internal class BinaryTextConversionSerializer : IStreamSerializer2<TextConversion>, ISelectableSerializer
    {
        public TextConversion Deserialize(Stream stream)
        {
            var name = stream.ReadString();
            var units = stream.ReadString();
            var formatString = stream.ReadString();
            // Serialize writes a null default as an empty string, so after a round trip a null
            // default comes back as empty.
            var defaultValue = stream.ReadString();

            var length = stream.ReadInt32();
            var values = new double[length];
            var stringValues = new string[length];
            for (var i = 0; i < length; i++)
            {
                values[i] = stream.ReadDouble();
                stringValues[i] = stream.ReadString();
            }

            return new TextConversion(name, units, formatString, values, stringValues, defaultValue);
        }

        public void Serialize(TextConversion textConversion, Stream stream)
        {
            stream.WriteString(textConversion.Name);
            stream.WriteString(textConversion.Units);
            stream.WriteString(textConversion.FormatString);
            stream.WriteString(textConversion.DefaultValue ?? string.Empty);
            // The count comes from Values alone. StringValues needs at least as many entries, and
            // each value is written next to its text so the reader can pair them back.
            stream.WriteInt32(textConversion.Values.Length);
            for (var i = 0; i < textConversion.Values.Length; i++)
            {
                stream.WriteDouble(textConversion.Values[i]);
                stream.WriteString(textConversion.StringValues[i]);
            }
        }

        public SerializerSelector selector => new SerializerSelector(MessageEntityType.TextConversion, MessageVersion.Version0);
    }
}
