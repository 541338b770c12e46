using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    ///     Serializer to convert parameter group objects to xml and visa versa.
    /// </summary>
    internal class ParameterGroupSerializer : IXmlSerializer<ParameterGroup>
    {
        /// <summary>
        ///     Create a parameter group from an xml element.
        /// </summary>
        /// <param name="element">Xml element to translate.</param>
        /// <returns>A parameter group instance.</returns>
        public ParameterGroup Deserialize(XElement element)
        {
            // Without an identifier attribute this returns null rather than a group, so callers
            // must check for null. The identifier is required and the description is optional.
            if (element.Attribute("identifier") != null)
            {
                List<string> subGroups = new List<string>();
                XElement subElement = element.Element("parameterGroups");

                if (subElement != null)
                {
                    // Every child element counts as a subgroup, whatever its name. A child with no
                    // identifier attribute adds whatever AttributeStringValue returns for a
                    // missing attribute.
                    foreach (XElement subGroup in subElement.Elements())
                    {
                        subGroups.Add(subGroup.AttributeStringValue("identifier"));
                    }
                }

                return new ParameterGroup(element.AttributeStringValue("identifier"), element.AttributeStringValue("description"), subGroups);
            }

            return null;
        }

        /// <summary>
        ///     Write an xml element from a parameter group.
        /// </summary>
        /// <param name="item">Parameter group to translate.</param>
        /// <returns>An xml element for the parameter group.</returns>
        public XElement Serialize(ParameterGroup item)
        {
            // An empty identifier or description leaves out the attribute entirely, so it cannot
            // round-trip. A group with an empty identifier deserializes back to null.
            XElement parameter = new XElement("parameterGroup",
                                                      (string.IsNullOrEmpty(item.Identifier)) ? null : new XAttribute("identifier", item.Identifier),
                                                      (string.IsNullOrEmpty(item.Description)) ? null : new XAttribute("description", item.Description));

            // The "parameterGroups" wrapper is written only when there are subgroups. Deserialize
            // treats a missing wrapper as an empty list, so both forms read back the same.
            if (item.SubGroupIdentifiers.Count() > 0)
            {
                XElement subParameters = new XElement("parameterGroups");

                foreach (string subGroup in item.SubGroupIdentifiers)
                {
                    subParameters.Add(new XElement("parameterGroup", new XAttribute("identifier", subGroup)));
                }

                parameter.Add(subParameters);
            }

            return parameter;
        }
    }
}
