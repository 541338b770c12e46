/*
 * Maps a Marker to a marker XML element with four attributes, and back again. The attribute names
 * differ from the properties: message holds Label and statusText holds Description. Deserialize
 * passes the attributes to the constructor in that same order, with the timestamp parsed as a
 * long.
 */
using System;
using System.Xml.Linq;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class MarkerSerializer :IXmlSerializer<Marker>
    {
        public Marker Deserialize(XElement element)
        {
            return new Marker(
                Convert.ToInt64(element.AttributeStringValue("timestamp")),
                element.AttributeStringValue("message"),
                element.AttributeStringValue("statusText"),
                element.AttributeStringValue("markerType"));
        }

        public XElement Serialize(Marker item)
        {
            return new XElement("marker",
                new XAttribute("timestamp", item.StartTimestamp),
                new XAttribute("message", item.Label),
                new XAttribute("statusText", item.Description),
                new XAttribute("markerType", item.MarkerType));
        }
    }
}
