/*
 * Converts a parameter to and from an XML element named "parameter" whose attributes carry its
 * identity, limits, bit masks, conversion, application name and flag. Channel ids sit in a
 * "channels" child and group ids in a "groups" child. Serialize writes the doubles and the flag
 * through XAttribute, which formats them with XmlConvert rules. Deserialize reads the numbers back
 * with the invariant culture, so the text written can be parsed on any machine. Deserialize turns
 * a missing child into an empty list.
 */
namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Xml.Linq;

    using PRIDETIX.SqlRace.Domain.Extensions;
    using PRIDETIX.SqlRace.Domain.Serialization;
    using PRIDETIX.SqlRace.Messaging.Interface;

    internal class ParameterBaseSerializer : IXmlSerializer<ParameterBase>
    {
        /// <summary>
        /// The serializer selector is accepted but not kept, so this serializer never hands nested
        /// elements to other serializers.
        /// </summary>
        public ParameterBaseSerializer(SerializerSelector serializerSelector)
        {
        }

        #region IXmlSerializer<T> Members

        /// <summary>
        /// A null element gives null rather than an exception; every other input is built into a
        /// Parameter.
        /// </summary>
        public ParameterBase Deserialize(XElement xmlElement)
        {
            if (xmlElement != null)
            {
                var channelIds = new List<uint>();
                XElement channelsElement = xmlElement.Element("channels");
                if (channelsElement != null)
                {
                    foreach (var channelElement in channelsElement.Elements())
                    {
                        // Channel ids are parsed as unsigned integers, so a negative or
                        // non-numeric id makes Convert throw and stops the whole parameter.
                        channelIds.Add(Convert.ToUInt32(channelElement.AttributeStringValue("id")));
                    }
                }

                var groupIdentifiers = new List<string>();
                XElement groupsElement = xmlElement.Element("groups");
                if (groupsElement != null)
                {
                    // Each child's "id" is read as text, whatever the child element is named.
                    foreach (var channelElement in groupsElement.Elements())
                    {
                        groupIdentifiers.Add(channelElement.AttributeStringValue("id"));
                    }
                }

                // Arguments are passed in the order max, min, wMax, wMin; attribute order in the
                // XML does not matter here, because each value is read by name.
                return new Parameter(
                    xmlElement.AttributeStringValue("id"),
                    xmlElement.AttributeStringValue("name"),
                    xmlElement.AttributeStringValue("desc"),
                    Convert.ToDouble(xmlElement.AttributeStringValue("max"), CultureInfo.InvariantCulture),
                    Convert.ToDouble(xmlElement.AttributeStringValue("min"), CultureInfo.InvariantCulture),
                    Convert.ToDouble(xmlElement.AttributeStringValue("wMax"), CultureInfo.InvariantCulture),
                    Convert.ToDouble(xmlElement.AttributeStringValue("wMin"), CultureInfo.InvariantCulture),
                    Convert.ToDouble(xmlElement.AttributeStringValue("offSet"), CultureInfo.InvariantCulture),
                    Convert.ToUInt32(xmlElement.AttributeStringValue("dBit")),
                    Convert.ToUInt32(xmlElement.AttributeStringValue("eBit")),
                    xmlElement.AttributeStringValue("conversion"),
                    groupIdentifiers,
                    channelIds,
                    xmlElement.AttributeStringValue("appName"),
                    Convert.ToBoolean(xmlElement.AttributeStringValue("rda")));
            }

            return null;
        }

        public XElement Serialize(ParameterBase parameter)
        {
            var parameterElement =
                new XElement(
                    "parameter",
                    new XAttribute("id", parameter.Identifier),
                    new XAttribute("name", parameter.Name),
                    string.IsNullOrEmpty(parameter.Description) ? null : new XAttribute("desc", parameter.Description),
                    new XAttribute("max", parameter.MaximumValue),
                    new XAttribute("min", parameter.MinimumValue),
                    new XAttribute("wMin", parameter.WarningMinimumValue),
                    new XAttribute("wMax", parameter.WarningMaximumValue),
                    new XAttribute("offSet", parameter.OffsetValue),
                    new XAttribute("dBit", parameter.DataBitMask),
                    new XAttribute("eBit", parameter.ErrorBitmask),
                    new XAttribute("conversion", parameter.ConversionFunctionName),
                    new XAttribute("appName", parameter.ApplicationName),
                    new XAttribute("rda", parameter.RDA));

            var channelsElement = new XElement("channels");
            // The cast requires the runtime type to be Parameter; any other ParameterBase causes
            // an InvalidCastException here.
            foreach (var id in ((Parameter)parameter).ChannelIds)
            {
                channelsElement.Add(new XElement("channel", new XAttribute("id", id)));
            }

            // A "channels" element is always written, even when it is empty, whereas "groups" is
            // written only when there is at least one group. Both forms read back as empty lists.
            parameterElement.Add(channelsElement);

            if (parameter.GroupIdentifiers != null && parameter.GroupIdentifiers.Count > 0)
            {
                var groupsElement = new XElement("groups");
                foreach (var id in parameter.GroupIdentifiers)
                {
                    groupsElement.Add(new XElement("group", new XAttribute("id", id)));
                }
                parameterElement.Add(groupsElement);
            }

            return parameterElement;
        }

        #endregion
    }
}
