/*
 * Maps a RationalConversion to an XML element and back. Serialize starts from the element built by
 * GetXml in the base class and appends a rationalConversion child holding the six coefficients.
 * Deserialize reads name, units and formatString from the outer element and reads the coefficients
 * from that child.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class RationalConversionXmlSerializer : ConversionXmlSerializerBase, IXmlSerializer<RationalConversion>
    {
        public RationalConversion Deserialize(XElement element)
        {
            // A missing name, units or formatString attribute becomes an empty string. The six
            // coefficients have no default and are parsed with the invariant culture, so "1.5"
            // reads as 1.5 whatever the machine's locale.
            return new RationalConversion(
                element.Attribute("name") == null ? string.Empty : element.AttributeStringValue("name"),
                element.Attribute("units") == null ? string.Empty : element.AttributeStringValue("units"),
                element.Attribute("formatString") == null ? string.Empty : element.AttributeStringValue("formatString"),
                Convert.ToDouble(element.Element("rationalConversion").AttributeStringValue("coefficient1"), CultureInfo.InvariantCulture),
                Convert.ToDouble(element.Element("rationalConversion").AttributeStringValue("coefficient2"), CultureInfo.InvariantCulture),
                Convert.ToDouble(element.Element("rationalConversion").AttributeStringValue("coefficient3"), CultureInfo.InvariantCulture),
                Convert.ToDouble(element.Element("rationalConversion").AttributeStringValue("coefficient4"), CultureInfo.InvariantCulture),
                Convert.ToDouble(element.Element("rationalConversion").AttributeStringValue("coefficient5"), CultureInfo.InvariantCulture),
                Convert.ToDouble(element.Element("rationalConversion").AttributeStringValue("coefficient6"), CultureInfo.InvariantCulture));
        }

        public XElement Serialize(RationalConversion item)
        {
            var element = GetXml(item);

            // XAttribute formats double values with XmlConvert, which does not depend on culture,
            // so Deserialize can read the output back on any locale.
            element.Add(new XElement("rationalConversion",
                                       new XAttribute("coefficient1", item.Coefficient1),
                                       new XAttribute("coefficient2", item.Coefficient2),
                                       new XAttribute("coefficient3", item.Coefficient3),
                                       new XAttribute("coefficient4", item.Coefficient4),
                                       new XAttribute("coefficient5", item.Coefficient5),
                                       new XAttribute("coefficient6", item.Coefficient6)
                                       ));

            return element;
        }
    }

}
