/*
 * Converts TextConversion objects to and from XML. Serialize starts from the base class's element
 * for the shared fields and appends a textConversion child. That child holds the default value
 * and, when they are non-empty, the numeric values and the string values, each tagged with its
 * position under a section carrying a Length count. Deserialize reads the same shape back, taking
 * name, units and format from the outer element and the rest from the child. It returns null when
 * the child is absent.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class TextConversionXmlSerializer : ConversionXmlSerializerBase, IXmlSerializer<TextConversion>
    {
        public TextConversion Deserialize(XElement element)
        {
            XElement textConversionInstance = element.Element("textConversion");

            if (textConversionInstance != null)
            {
                XElement valuesSection = textConversionInstance.Element("values");

                double[] values;
                if (valuesSection != null)
                {
                    // The array is sized from the Length attribute and each child is placed by its
                    // index attribute, so children may arrive in any order. An index outside 0 to
                    // Length-1 throws IndexOutOfRangeException, and slots no child names stay 0.
                    // Example: Length 3 with indices 2 and 0 gives {v0, 0, v2}.
                    values = new double[valuesSection.AttributeIntValue("Length")];

                    var valueElements = valuesSection.Elements();
                    foreach (var valueElement in valueElements)
                    {
                        // Parsing uses the invariant culture so a decimal point reads the same on
                        // any machine. XAttribute likewise writes doubles without regard to
                        // culture in Serialize.
                        values[valueElement.AttributeIntValue("index")] = Convert.ToDouble(valueElement.AttributeStringValue("value"), CultureInfo.InvariantCulture);
                    }
                }
                else
                {
                    values = new double[] {};
                }

                XElement stringValuesSection = textConversionInstance.Element("stringValues");
                string[] stringValues;

                if (stringValuesSection != null)
                {
                    // Children are read whatever their element name, so the stringValue elements
                    // written by Serialize are matched here. Slots that no child names stay null.
                    stringValues = new string[stringValuesSection.AttributeIntValue("Length")];

                    var valueElements = stringValuesSection.Elements();
                    foreach (var valueElement in valueElements)
                    {
                        stringValues[valueElement.AttributeIntValue("index")] = valueElement.AttributeStringValue("value");
                    }
                }
                else
                {
                    stringValues = new string[0];
                }

                return new TextConversion(
                    element.AttributeStringValue("name"),
                    element.AttributeStringValue("units"),
                    element.AttributeStringValue("formatString"),
                    values,
                    stringValues,
                    textConversionInstance.AttributeStringValue("defaultValue")
                    );
            }

            return null;
        }

        public XElement Serialize(TextConversion item)
        {
            XElement xElement = this.GetXml(item);

            XElement subElement = new XElement("textConversion");

            subElement.Add(new XAttribute("defaultValue", item.DefaultValue));

            // An empty array writes no section, which Deserialize reads back as an empty array.
            if (item.Values.Length > 0)
            {
                XElement valuesElement = new XElement("values", new XAttribute("Length", item.Values.Length));
                for (int index = 0; index < item.Values.Length; index++)
                {
                    valuesElement.Add(new XElement("value", new XAttribute("index", index), new XAttribute("value", item.Values[index])));
                }

                subElement.Add(valuesElement);
            }

            if (item.StringValues.Length > 0)
            {
                XElement stringValuesElement = new XElement("stringValues", new XAttribute("Length", item.StringValues.Length));
                for (int index = 0; index < item.StringValues.Length; index++)
                {
                    stringValuesElement.Add(new XElement("stringValue", new XAttribute("index", index), new XAttribute("value", item.StringValues[index])));
                }

                subElement.Add(stringValuesElement);
            }

            xElement.Add(subElement);
            return xElement;
        }
    }
}
