/*
 * Builds the shared XML element for a parameter, which subclass serializers such as the virtual
 * parameter serializer extend with their own child elements. The element records the runtime type
 * name, which the session deserializer matches to tell plain parameters from virtual ones. It also
 * records identifiers, limits, bit masks, names and group membership.
 */
using System.Xml.Linq;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class ParameterSerializerBase
    {
        protected static XElement GetXml(ParameterBase item)
        {
            // XElement ignores null content, so each conditional null leaves that attribute out
            // when the string is null or empty. Doubles are written through XmlConvert in
            // invariant form, which is what the deserializer's invariant-culture parsing expects.
            var xmlSource = new XElement("parameterBase",
                                                         new XAttribute("type", item.GetType().Name),
                                                         new XAttribute("identifier", item.Identifier),
                                                         new XAttribute("id", item.Id),
                                                         new XAttribute("dataBitMask", item.DataBitMask),
                                                         string.IsNullOrEmpty(item.Description) ? null : new XAttribute("description", item.Description),
                                                         new XAttribute("maximumValue", item.MaximumValue),
                                                         new XAttribute("minimumValue", item.MinimumValue),
                                                         new XAttribute("offsetValue", item.OffsetValue),
                                                         new XAttribute("errorBitmask", item.ErrorBitmask),
                                                         string.IsNullOrEmpty(item.Name) ? null : new XAttribute("conversionFunctionName", item.ConversionFunctionName),
                                                         string.IsNullOrEmpty(item.Name) ? null : new XAttribute("name", item.Name),
                                                         new XAttribute("warningMaximumValue", item.WarningMaximumValue),
                                                         new XAttribute("warningMinimumValue", item.WarningMinimumValue),
                new XAttribute("applicationName", item.ApplicationName),
                new XAttribute("rda", item.RDA));
            // The conversion function name is written again in a child element. XAttribute rejects
            // a null value, so this name, like ApplicationName, must be set.
            xmlSource.Add(new XElement("parameter", new XAttribute("conversionName", item.ConversionFunctionName)));
            // A null list writes no groupIdentifiers element, while an empty list writes an empty
            // one; the deserializer turns both into an empty identifier list.
            if (item.GroupIdentifiers != null)
            {
                var groups = new XElement("groupIdentifiers");
                foreach (var identifier in item.GroupIdentifiers)
                {
                    groups.Add(new XElement("groupIdentifier", new XAttribute("id", identifier)));
                }
                xmlSource.Add(groups);
            }
            return xmlSource;
        }
     }
}
