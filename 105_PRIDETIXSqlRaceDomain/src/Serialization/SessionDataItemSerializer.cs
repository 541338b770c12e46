/*
 * Converts a SessionDataItem to and from a sessionItem XML element. The name is stored as the name
 * attribute, and the value is written by AddValueAttribute and read back by GetValue from the base
 * class.
 */
using System.Xml.Linq;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class SessionDataItemSerializer : SessionDataItemSerializerBase, IXmlSerializer<SessionDataItem>
    {
        public SessionDataItem Deserialize(XElement element)
        {
            return new SessionDataItem(element.AttributeStringValue("name"), GetValue(element));
        }

        public XElement Serialize(SessionDataItem item)
        {
            var element = new XElement("sessionItem");
            element.AddItemAttribute("name", item.Name);
            AddValueAttribute(item, element);
            return element;
        }
    }
}
