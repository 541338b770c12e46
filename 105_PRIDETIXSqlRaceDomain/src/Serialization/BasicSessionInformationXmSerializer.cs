/*
 * Maps BasicSessionInformation to and from a "session" XML element whose fields are all
 * attributes. Deserialize reads them by name, so attribute order does not matter, and Serialize
 * writes the same names back.
 */
using System;
using System.Xml.Linq;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class BasicSessionInformationXmSerializer : IXmlSerializer<BasicSessionInformation>
    {
        public BasicSessionInformation Deserialize(XElement sessionXml)
        {
            // sessionKey has to hold a valid Guid string or the Guid constructor throws
            // FormatException; timeOfRecording is parsed with Convert.ToDateTime, which uses the
            // current culture.
            return new BasicSessionInformation(new Guid(sessionXml.AttributeStringValue("sessionKey")),
                sessionXml.AttributeStringValue("identifier"),
                sessionXml.AttributeLongValue("startTime"),
                sessionXml.AttributeLongValue("endTime"),
                Convert.ToDateTime(sessionXml.AttributeStringValue("timeOfRecording")),
                sessionXml.AttributeUintValue("teamId"),
                sessionXml.AttributeStringValue("sessionType"),
                sessionXml.AttributeStringValue("versionUsedToRecord"),
                sessionXml.AttributeStringValue("minimumVersionToRead"));
        }

        public XElement Serialize(BasicSessionInformation item)
        {
            return new XElement("session",
                new XAttribute("sessionKey", item.Key),
                string.IsNullOrEmpty(item.Identifier) ? null : new XAttribute("identifier", item.Identifier),
                new XAttribute("endTime", item.EndTime),
                new XAttribute("startTime", item.StartTime),
                new XAttribute("timeOfRecording", item.TimeOfRecording),
                new XAttribute("versionUsedToRecord", item.VersionUsedToRecord),
                new XAttribute("minimumVersionToRead", item.MinimumVersionToRead),
                new XAttribute("teamId", item.TeamId),
                new XAttribute("sessionType", item.SessionType));
        }
    }
}
