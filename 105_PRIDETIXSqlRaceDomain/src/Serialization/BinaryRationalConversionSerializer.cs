using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Rational conversion layout: name, units, format, then the six coefficients in order.
    /// </summary>
    internal class BinaryRationalConversionSerializer : IStreamSerializer2<RationalConversion>, ISelectableSerializer
    {
        /// <summary>
        /// Fields are read in exactly the order Serialize writes them. Both methods must change
        /// together, or the coefficients shift and are read into the wrong parameters.
        /// </summary>
        public RationalConversion Deserialize(Stream stream)
        {
            var name = stream.ReadString();
            var units = stream.ReadString();
            var formatString = stream.ReadString();
            var coefficient1 = stream.ReadDouble();
            var coefficient2 = stream.ReadDouble();
            var coefficient3 = stream.ReadDouble();
            var coefficient4 = stream.ReadDouble();
            var coefficient5 = stream.ReadDouble();
            var coefficient6 = stream.ReadDouble();

            return new RationalConversion(name, units, formatString, coefficient1, coefficient2, coefficient3, coefficient4, coefficient5, coefficient6);
        }

        public void Serialize(RationalConversion rationalConversion, Stream stream)
        {
            stream.WriteString(rationalConversion.Name);
            stream.WriteString(rationalConversion.Units);
            stream.WriteString(rationalConversion.FormatString);
            stream.WriteDouble(rationalConversion.Coefficient1);
            stream.WriteDouble(rationalConversion.Coefficient2);
            stream.WriteDouble(rationalConversion.Coefficient3);
            stream.WriteDouble(rationalConversion.Coefficient4);
            stream.WriteDouble(rationalConversion.Coefficient5);
            stream.WriteDouble(rationalConversion.Coefficient6);
        }

        /// <summary>
        /// The factory selects this serializer by the pair of RationalConversion and message
        /// version 0. A layout change needs a new version rather than an edit here.
        /// </summary>
        public SerializerSelector selector => new SerializerSelector(MessageEntityType.RationalConversion, MessageVersion.Version0);
    }
}
