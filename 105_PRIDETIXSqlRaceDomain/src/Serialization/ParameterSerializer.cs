/*
 * Maps a Parameter to and from an XElement. Serialize starts from the element built by the
 * inherited GetXml and appends a channels list. Deserialize reads attributes by name from that
 * element, a nested parameter element, and the optional channels and groupIdentifiers children.
 * The names used here must therefore match what GetXml writes, letter case included.
 */
namespace PRIDETIX.SqlRace.Domain.Serialization
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;
    using PRIDETIX.SqlRace.Domain.Extensions;
    using PRIDETIX.SqlRace.Domain.Infrastructure;

    internal class ParameterSerializer : ParameterSerializerBase, IXmlSerializer<Parameter>
    {
        /// <summary>
        /// Channel and group lists are optional and become empty lists when absent. The limits are
        /// parsed with the invariant culture that XAttribute writes them in.
        /// </summary>
        public Parameter Deserialize(XElement element)
        {
            var channelsElement = element.Element("channels");
            var channelIds = new List<uint>();
            if (channelsElement != null)
            {
                // Every child of channels counts, whatever its element name, and each one is
                // expected to carry an id attribute that converts to uint.
                foreach (var channelId in channelsElement.Elements())
                {
                    channelIds.Add(Convert.ToUInt32(channelId.AttributeStringValue("id")));
                }
            }

            var groupIdentifiers = new List<string>();
            var groupMembershipElement = element.Element("groupIdentifiers");
            if (groupMembershipElement!= null)
            {
                foreach (var groupIdentifier in groupMembershipElement.Elements())
                {
                    groupIdentifiers.Add(groupIdentifier.AttributeStringValue("id"));
                }
            }

            // Maximum, minimum, warning maximum, warning minimum and offset are passed to the
            // constructor in that order. The conversion name comes from a nested parameter
            // element, not from this element's own attributes.
            return new Parameter(
                element.AttributeStringValue("identifier"),
                element.AttributeStringValue("name"),
                element.AttributeStringValue("description"),
                Convert.ToDouble(element.AttributeStringValue("maximumValue"), CultureInfo.InvariantCulture),
                Convert.ToDouble(element.AttributeStringValue("minimumValue"), CultureInfo.InvariantCulture),
                Convert.ToDouble(element.AttributeStringValue("warningMaximumValue"), CultureInfo.InvariantCulture),
                Convert.ToDouble(element.AttributeStringValue("warningMinimumValue"), CultureInfo.InvariantCulture),
                Convert.ToDouble(element.AttributeStringValue("offsetValue"), CultureInfo.InvariantCulture),
                Convert.ToUInt32(element.AttributeStringValue("dataBitMask")),
                Convert.ToUInt32(element.AttributeStringValue("errorBitmask")),
                element.Element("parameter").AttributeStringValue("conversionName"),
                groupIdentifiers,
                channelIds,
                element.AttributeStringValue("applicationName"))
            {
                // Convert.ToBoolean accepts true or false in any letter case and throws
                // FormatException on other text.
                RDA = Convert.ToBoolean(element.AttributeStringValue("rda"))
            };
        }

        public XElement Serialize(Parameter item)
        {
            var xml = GetXml(item);
            
            // The channels element is added only when there is at least one id. Deserialize turns
            // an absent element into an empty list, so empty channel lists survive a round trip.
            if (item.ChannelIds.Count() > 0)
            {
                var channelList = new XElement("channels");
                
                foreach (var channelId in item.ChannelIds)
                {
                    channelList.Add(new XElement("channel", new XAttribute("id", channelId)));
                }

                xml.Add(channelList);
            }

            return xml;
        }
    }
}
