/*
 * Converts a LapDataItem to and from a lapItem XML element with lapNumber and name attributes, and
 * uses the base class for the type and value; a byte-array value comes back as an empty array,
 * because no value attribute is written for it.
 */
using System.Xml.Linq;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class LapDataItemSerializer : SessionDataItemSerializerBase, IXmlSerializer<LapDataItem>
    {
        public LapDataItem Deserialize(XElement element)
        {
            return new LapDataItem(element.AttributeShortValue("lapNumber"), element.AttributeStringValue("name"), GetValue(element));
        }

        public XElement Serialize(LapDataItem item)
        {
            var itemXElement = new XElement("lapItem");
            itemXElement.AddItemAttribute("lapNumber", item.LapNumber.ToString());
            itemXElement.AddItemAttribute("name", item.Name);

            AddValueAttribute(item, itemXElement);

            return itemXElement;
        }
    }
}
