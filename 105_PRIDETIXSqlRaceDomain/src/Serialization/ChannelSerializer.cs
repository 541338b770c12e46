/*
 * Converts a Channel to and from a channel XML element, with one attribute per property.
 * Deserialize parses only id, name, interval, dataType and dataSource from their string forms, so
 * the dataTypeId, dataSourceId and sampleSizeInBytes attributes that Serialize adds are ignored on
 * the way back in.
 */
using System;
using System.Xml.Linq;

using PRIDETIX.SqlRace.Domain.Enumerators;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class ChannelSerializer : IXmlSerializer<Channel>
    {
        public Channel Deserialize(XElement element)
        {
            return new Channel(
                Convert.ToUInt32(element.AttributeStringValue("id")),
                element.AttributeStringValue("name"),
                Convert.ToInt64(element.AttributeStringValue("interval")),
                (DataType)Convert.ToByte(element.AttributeStringValue("dataType")),
                (ChannelDataSourceType)Convert.ToByte(element.AttributeStringValue("dataSource"))
                );
        }

        /// <summary>
        /// dataType and dataTypeId carry the same enum value, cast once to byte and once to int, so
        /// both print the same number.
        /// </summary>
        public XElement Serialize(Channel item)
        {
            // Write the channels...
            return new XElement(
                "channel",                         
                new XAttribute("id", item.Id),
                new XAttribute("name", item.Name),
                new XAttribute("dataTypeId", (int)item.DataType),
                new XAttribute("dataType", (byte)item.DataType),
                new XAttribute("dataSourceId", (int)item.DataSource),
                new XAttribute("dataSource", (byte)item.DataSource),
                new XAttribute("interval", item.Interval),
                new XAttribute("sampleSizeInBytes", item.SampleSizeInBytes));
        }
    }
}
