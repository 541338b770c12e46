/*
 * Converts a Constant to and from a "constant" XML element that carries name, value, description,
 * units and format attributes. The value attribute is handled by the base class helpers GetValue
 * and AddValueAttribute, and the attribute names read by Deserialize match those that Serialize
 * writes.
 */
using System.Xml.Linq;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class ConstantSerializer : SessionDataItemSerializerBase, IXmlSerializer<Constant>
    {
        public Constant Deserialize(XElement element)
        {
            return new Constant(element.AttributeStringValue("name"),
                                GetValue(element),
                                element.AttributeStringValue("description"),
                                element.AttributeStringValue("units"),
                                element.AttributeStringValue("format"));
        }

        public XElement Serialize(Constant item)
        {
            XElement constantElement = new XElement("constant");
            constantElement.AddItemAttribute("name", item.Name);
            // The value is written between the name and description attributes, so the element
            // keeps its attributes in that order.
            AddValueAttribute(item, constantElement);
            constantElement.AddItemAttribute("description", item.Description);
            constantElement.AddItemAttribute("units", item.Units);
            constantElement.AddItemAttribute("format", item.Format);
            return constantElement;
        }
    }
}
