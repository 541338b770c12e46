/*
 * Converts a TableConversion to and from XML by adding a tableConversion child to the element
 * built by the base class's GetXml and reading that child back. The child holds the interpolated
 * flag and rawValues and calibratedValues lists. Each list records its Length and one value
 * element per entry with its index, so entries are placed by index rather than by document order.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class TableConversionXmlSerializer : ConversionXmlSerializerBase, IXmlSerializer<TableConversion>
    {
        public TableConversion Deserialize(XElement element)
        {
            // Without a tableConversion child the element is not read as a table conversion, and
            // null is returned.
            var tableConversionElement = element.Element("tableConversion");
            if (tableConversionElement != null)
            {
                var rawValuesElement = tableConversionElement.Element("rawValues");
                // The array is sized from Length and filled by each value's index attribute, so
                // missing indexes stay 0.0 and an index at or beyond Length throws; e.g. Length 3
                // with indexes 0 and 2 gives [v0, 0, v2].
                var rawValues = new double[rawValuesElement.AttributeIntValue("Length")];

                if (rawValuesElement != null)
                    foreach (var valueElement in rawValuesElement.Elements("value"))
                        rawValues[valueElement.AttributeIntValue("index")] = Convert.ToDouble(valueElement.AttributeStringValue("value"), CultureInfo.InvariantCulture);

                var calibratedValuesElement = tableConversionElement.Element("calibratedValues");
                var calibratedValues = new double[calibratedValuesElement.AttributeIntValue("Length")];

                if (calibratedValuesElement != null)
                    foreach (var valueElement in calibratedValuesElement.Elements("value"))
                        calibratedValues[valueElement.AttributeIntValue("index")] = Convert.ToDouble(valueElement.AttributeStringValue("value"), CultureInfo.InvariantCulture);

                // Name, units and format string come from the outer element, while the
                // interpolated flag comes from the inner one; Convert.ToBoolean accepts the
                // true/false text that Serialize writes.
                return new TableConversion(element.AttributeStringValue("name"),
                                           element.AttributeStringValue("units"),
                                           element.AttributeStringValue("formatString"),
                                           rawValues,
                                           calibratedValues,
                                           Convert.ToBoolean(tableConversionElement.AttributeStringValue("interpolated")));
            }

            return null;
        }

        public XElement Serialize(TableConversion item)
        {
            var element = GetXml(item);

            var tableConversionElement = new XElement("tableConversion", new XAttribute("interpolated", item.Interpolated));

            // Empty arrays get no child element.
            if (item.CalibratedValues.Length > 0)
                tableConversionElement.Add(CreateElementForCollection(item, item.CalibratedValues, "calibratedValues"));

            if (item.RawValues.Length > 0)
                tableConversionElement.Add(CreateElementForCollection(item, item.RawValues, "rawValues"));

            element.Add(tableConversionElement);

            return element;
        }

        private XElement CreateElementForCollection(TableConversion item, double[] values, string nodeName)
        {
            var valuesElement = new XElement(nodeName, new XAttribute("Length", values.Length));

            for (int index = 0; index < values.Length; index++)
            {
                // Doubles go through XAttribute's culture-independent formatting, which matches
                // the invariant-culture parse in Deserialize.
                valuesElement.Add(new XElement("value",       
                    new XAttribute("index", index),
                    new XAttribute("value", values[index])
                ));
            }

            return valuesElement;
        }
    }
}
