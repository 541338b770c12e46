/*
 * Builds the conversionFunction XML element that holds the fields shared by every ConversionBase,
 * for derived conversion serializers to use.
 */
namespace PRIDETIX.SqlRace.Domain.Serialization
{
    using System.Xml.Linq;

    /// <summary>
    /// Base class for de/serializing <see cref="ConversionBase"/>'s.
    /// </summary>
    internal class ConversionXmlSerializerBase
    {
        protected XElement GetXml(ConversionBase item)
        {
            // The type attribute takes the runtime class name, so a derived instance writes its
            // own name; name, units and formatString are left out when null or empty, as XElement
            // skips null content.
            return new XElement("conversionFunction",
                new XAttribute("type", item.GetType().Name),                
                new XAttribute("id", item.Id),
                new XAttribute("sessionId", item.SessionId),            
                string.IsNullOrEmpty(item.Name) ? null : new XAttribute("name", item.Name),
                string.IsNullOrEmpty(item.Units) ? null : new XAttribute("units",item.Units),
                string.IsNullOrEmpty(item.FormatString) ? null : new XAttribute("formatString", item.FormatString));
        }
    }
}
