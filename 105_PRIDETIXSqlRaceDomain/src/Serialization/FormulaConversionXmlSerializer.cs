using System.Xml.Linq;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// The formula conversion xml serializer.
    /// </summary>
    internal class FormulaConversionXmlSerializer : ConversionXmlSerializerBase, IXmlSerializer<FormulaConversion>
    {
        /// <summary>
        /// The deserialize.
        /// </summary>
        /// <param name="element">
        /// The element.
        /// </param>
        /// <returns>
        /// The <see cref="FormulaConversion"/>.
        /// </returns>
        public FormulaConversion Deserialize(XElement element)
        {
            // The formula is read from the formulaConversion child element. If that element is
            // missing, the call fails with a null reference.
            var conversion = new FormulaConversion(
               element.AttributeStringValue("name"),
               element.AttributeStringValue("units"),
               element.AttributeStringValue("formatString"),
               element.Element("formulaConversion").AttributeStringValue("formula"));
            return conversion;
        }

        /// <summary>
        /// The serialize.
        /// </summary>
        /// <param name="item">
        /// The item.
        /// </param>
        /// <returns>
        /// The XElement.
        /// </returns>
        public XElement Serialize(FormulaConversion item)
        {
            var element = this.GetXml(item);
            // The shared name, units and format attributes come from GetXml. Only the formula goes
            // into the child element.
            element.Add(new XElement("formulaConversion", new XAttribute("formula", item.Formula)));
            return element;
        }
    }
}
