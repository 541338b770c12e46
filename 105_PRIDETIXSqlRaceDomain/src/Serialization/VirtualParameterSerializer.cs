/*
 * Converts virtual parameters to and from XML. Serialize reuses the base parameter element and
 * adds a virtualParameter child holding the language type and function code. Deserialize reads
 * back the same attribute names, with limits parsed as invariant doubles, bit masks as unsigned
 * integers and the rda flag as a boolean, so the two methods must change together.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using PRIDETIX.SqlRace.Domain.Enumerators;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class VirtualParameterSerializer : ParameterSerializerBase, IXmlSerializer<VirtualParameter>
    {
        public VirtualParameter Deserialize(XElement element)
        {
            // Every child of groupIdentifiers is read, whatever its element name, and its id
            // attribute is taken. A missing groupIdentifiers element leaves the list empty rather
            // than null.
            var identifierList = new List<string>();
            var groupIdentifiers = element.Element("groupIdentifiers");
            if (groupIdentifiers != null)
            {
                foreach (var child in groupIdentifiers.Elements())
                {
                    identifierList.Add(child.AttributeStringValue("id"));
                }
            }
            // The limits are parsed with the invariant culture that XAttribute writes them in; the
            // virtualParameter child must exist or reading functionCode fails.
            return new VirtualParameter(
                                        element.AttributeStringValue("identifier"), element.AttributeStringValue("name"), element.AttributeStringValue("description"),
                                        System.Convert.ToDouble(element.AttributeStringValue("maximumValue"), CultureInfo.InvariantCulture), System.Convert.ToDouble(element.AttributeStringValue("minimumValue"), CultureInfo.InvariantCulture), System.Convert.ToDouble(element.AttributeStringValue("warningMaximumValue"), CultureInfo.InvariantCulture), System.Convert.ToDouble(element.AttributeStringValue("warningMinimumValue"), CultureInfo.InvariantCulture), System.Convert.ToDouble(element.AttributeStringValue("offsetValue"), CultureInfo.InvariantCulture),
                                        element.AttributeStringValue("conversionFunctionName"), System.Convert.ToUInt32(element.AttributeStringValue("dataBitMask")), System.Convert.ToUInt32(element.AttributeStringValue("errorBitmask")), element.Element("virtualParameter").AttributeStringValue("functionCode"), (LanguageType)System.Convert.ToByte(element.Element("virtualParameter").AttributeStringValue("languageType")), element.AttributeStringValue("applicationName"), System.Convert.ToBoolean(element.AttributeStringValue("rda"))
                                        ,
                                        identifierList);
        }

        /// <summary>
        /// Serializes the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        public XElement Serialize(VirtualParameter item)
        {
            // GetXml supplies the shared attributes and the group list, so only the
            // virtual-parameter fields are added here.
            var xmlSource = GetXml(item);
            // LanguageType is written as its numeric byte value; for example, a value of 2 is
            // written as "2", which Deserialize reads with Convert.ToByte and casts back to the
            // enum.
            xmlSource.Add(new XElement("virtualParameter", new XAttribute("languageType", (byte)item.LanguageType), new XAttribute("functionCode", item.FunctionCode)));
            return xmlSource;
        }
    }
}
