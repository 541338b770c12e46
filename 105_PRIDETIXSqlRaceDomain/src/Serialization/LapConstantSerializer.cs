/*
 * Converts a LapConstant to and from a lapConstant XML element, with base-class helpers GetValue
 * and AddValueAttribute handling the value attribute. Serialize stores AdditionalSelector under
 * the lapNumber attribute, and Deserialize parses it back with Convert.ToInt16, so that value must
 * lie between -32768 and 32767 to round-trip.
 */
using System;
using System.Xml.Linq;

using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class LapConstantSerializer : SessionDataItemSerializerBase, IXmlSerializer<LapConstant>
    {
        public LapConstant Deserialize(XElement element)
        {
            return new LapConstant(
                Convert.ToInt16(element.AttributeStringValue("lapNumber")),
                element.AttributeStringValue("name"),
                GetValue(element),
                element.AttributeStringValue("description"),
                element.AttributeStringValue("units"),
                element.AttributeStringValue("format")
                );
        }

        public XElement Serialize(LapConstant item)
        {
            // Write the channels...
            var channelItem = new XElement("lapConstant");
            channelItem.AddItemAttribute("lapNumber", item.AdditionalSelector.ToString());
            channelItem.AddItemAttribute("name", item.Name);
            AddValueAttribute(item, channelItem);
            channelItem.AddItemAttribute("description", item.Description);
            channelItem.AddItemAttribute("units", item.Units);
            channelItem.AddItemAttribute("format", item.Format);

            return channelItem;
        }
    }
}
