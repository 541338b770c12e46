/*
 * Converts an event definition to and from an "eventDefinition" element. The id, description,
 * priority and group name are attributes. Conversion function names are text children of a
 * "conversionFunctions" element, and that element is written only when there is at least one name.
 */
namespace PRIDETIX.SqlRace.Domain.Serialization
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Linq;

    using PRIDETIX.SqlRace.Domain.Enumerators;
    using PRIDETIX.SqlRace.Domain.Extensions;

    internal class EventDefinitionXmlSerializer : IXmlSerializer<EventDefinition>
    {
        #region IXmlSerializer Members

        /// <summary>
        /// Unlike the parameter serializer, this one has no null check, so a null element throws.
        /// </summary>
        public EventDefinition Deserialize(XElement element)
        {
            var conversions = new List<string>();
            var functions = element.Elements("conversionFunctions");
            // A missing "conversionFunctions" element yields an empty list. Names under several
            // such elements are all collected, in document order.
            foreach (var function in functions.Elements("conversion"))
            {
                conversions.Add(function.Value);
            }

            // The priority attribute holds the enum member name, which is what Serialize writes.
            // Enum.Parse is case-sensitive here and throws on an unknown name.
            return new EventDefinition(
                Convert.ToInt32(element.AttributeStringValue("eventDefinitionId")),
                element.AttributeStringValue("description"),
                (PRIDETIX.SqlRace.Enumerators.EventPriorityType)Enum.Parse(typeof(PRIDETIX.SqlRace.Enumerators.EventPriorityType), element.AttributeStringValue("priority")),
                conversions,
                element.AttributeStringValue("groupName"));
        }

        public XElement Serialize(EventDefinition item)
        {
            var eventDefinition = new XElement(
                "eventDefinition",
                new XAttribute("eventDefinitionId", item.EventDefinitionId),
                string.IsNullOrEmpty(item.Description) ? null : new XAttribute("description", item.Description),
                new XAttribute("priority", item.Priority),
                new XAttribute("groupName", item.GroupName));

            if (item.ConversionFunctionNames.Count > 0)
            {
                var functions = new XElement("conversionFunctions");

                foreach (var conversionFunctionName in item.ConversionFunctionNames)
                {
                    functions.Add(new XElement("conversion", conversionFunctionName));
                }

                eventDefinition.Add(functions);
            }

            return eventDefinition;
        }

        #endregion
    }
}
