using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Reads and writes an <see cref="Event"/> as an event element: its definition key, group,
    /// timestamp, status text and raw data (invariant round-trip numbers separated by ';').
    /// </summary>
    internal class EventXmlSerializer : IXmlSerializer<Event>
    {
        public Event Deserialize(XElement element)
        {
            return new Event(
                element.AttributeIntValue("eventDefinitionKey"),
                element.AttributeStringValue("groupName"),
                element.AttributeLongValue("timeStamp"),
                element.AttributeDoubleArrayValue("rawData"),
                element.AttributeStringValue("statusText"));
        }

        public XElement Serialize(Event item)
        {
            return new XElement("event",
                new XAttribute("eventDefinitionKey", item.EventDefinitionKey),
                new XAttribute("groupName", item.GroupName ?? string.Empty),
                new XAttribute("timeStamp", item.TimeStamp),
                new XAttribute("statusText", item.StatusText ?? string.Empty),
                new XAttribute("rawData", string.Join(";", item.RawData.Select(x => x.ToString("R", CultureInfo.InvariantCulture)))));
        }
    }
}
