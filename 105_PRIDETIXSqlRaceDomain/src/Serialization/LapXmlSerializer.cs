namespace PRIDETIX.SqlRace.Domain.Serialization
{
    using System;
    using System.Xml.Linq;
    using PRIDETIX.SqlRace.Domain.Extensions;

    /// <summary>
    /// Reads and writes a <see cref="Lap"/> to a <see cref="XElement"/>.
    /// </summary>
    internal class LapXmlSerializer : IXmlSerializer<Lap>
    {
        /// <summary>
        /// Reads only startTime, number, triggerSource, name and countForFastestLap; endTime and
        /// lapTime written by Serialize are ignored here.
        /// </summary>
        public Lap Deserialize(XElement element)
        {
            // Read the element and extract the lap details
            // Create and return a new lap object
            return new Lap(
                element.AttributeLongValue("startTime"),
                element.AttributeShortValue("number"),
                element.AttributeByteValue("triggerSource"),
                element.AttributeStringValue("name"), 
                element.AttributeBooleanValue("countForFastestLap"));
        }

        public XElement Serialize(Lap item)
        {
            // Null attributes are dropped by XElement, so an empty name or missing end or lap time
            // leaves the attribute out entirely.
            return new XElement("lap",
                new XAttribute("number", item.Number),
                string.IsNullOrEmpty(item.Name) ? null : new XAttribute("name", item.Name),
                new XAttribute("startTime", item.StartTime),
                item.EndTime.HasValue ? new XAttribute("endTime", item.EndTime) : null,
                item.LapTime.HasValue ? new XAttribute("lapTime", item.LapTime) : null,
                new XAttribute("countForFastestLap", item.CountForFastestLap),
                new XAttribute("triggerSource", Convert.ToString(item.TriggerSource))
            );
        }
    }
}
