/*
 * Converts ApplicationGroup objects to and from an applicationGroup XML element, with name,
 * description, applicationId and supportsRda as attributes and sub-group identifiers as child
 * elements under parameterGroups. Serialize leaves out empty or missing values, and Deserialize
 * returns null for an element without a name attribute. Because of that, a group with an empty
 * Name serializes without the attribute and reads back as null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    ///     Serializer to convert application group objects to xml and visa versa.
    /// </summary>
    internal class ApplicationGroupSerializer : IXmlSerializer<ApplicationGroup>
    {
        /// <summary>
        ///     Create a application group from an xml element.
        /// </summary>
        /// <param name="element">Xml element to translate.</param>
        /// <returns>A application group instance.</returns>
        public ApplicationGroup Deserialize(XElement element)
        {
            // Stays null unless the element carries a name attribute.
            ApplicationGroup application = null;

            if (element.Attribute("name") != null)
            {
                List<string> subGroups = new List<string>();
                XElement subElement = element.Element("parameterGroups");

                if (subElement != null)
                {
                    // Every child of parameterGroups is read, whatever its element name, and
                    // contributes its identifier attribute.
                    foreach (XElement subGroup in subElement.Elements())
                    {
                        subGroups.Add(subGroup.AttributeStringValue("identifier"));
                    }
                }

                // ApplicationId stays null when the attribute is absent; it is set through the
                // initializer after construction.
                application = new ApplicationGroup(element.AttributeStringValue("name"), element.AttributeStringValue("description"), subGroups)
                {
                    ApplicationId = element.AttributeNullableUintValue("applicationId"),
                    SupportsRda = element.AttributeBooleanValue("supportsRda")
                };
            }

            return application;
        }

        /// <summary>
        ///     Write an xml element from a application group.
        /// </summary>
        /// <param name="item">ApplicationGroup to translate.</param>
        /// <returns>An xml element for the parameter group.</returns>
        public XElement Serialize(ApplicationGroup item)
        {
            // LINQ to XML skips null content, so each null from the conditionals simply omits that
            // attribute; supportsRda is always written.
            XElement parameterGroup = new XElement("applicationGroup",
                                                      (string.IsNullOrEmpty(item.Name)) ? null : new XAttribute("name", item.Name),
                                                      (item.ApplicationId.HasValue) ? new XAttribute("applicationId", item.ApplicationId.Value) : null,
                                                      (string.IsNullOrEmpty(item.Description)) ? null : new XAttribute("description", item.Description),
                                                      new XAttribute("supportsRda", item.SupportsRda));

            // An empty sub-group list writes no parameterGroups element; Deserialize then finds no
            // child and gives an empty list. Groups "x" and "y" give two parameterGroup children
            // with identifier x and identifier y.
            if (item.SubGroupIdentifiers.Count() > 0)
            {
                XElement subParameters = new XElement("parameterGroups");

                foreach (string subGroup in item.SubGroupIdentifiers)
                {
                    subParameters.Add(new XElement("parameterGroup", new XAttribute("identifier", subGroup)));
                }

                parameterGroup.Add(subParameters);
            }

            return parameterGroup;
        }
    }
}
