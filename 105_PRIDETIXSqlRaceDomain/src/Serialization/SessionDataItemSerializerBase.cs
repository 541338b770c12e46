using System;
using System.Globalization;
using System.Xml.Linq;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class SessionDataItemSerializerBase
    {
        /// <summary>
        /// Byte arrays get a type attribute but no value attribute, so their content is never
        /// written to XML.
        /// </summary>
        protected void AddValueAttribute(SessionDataItem item, XElement itemXElement)
        {
            if (item.Value != null)
            {
                itemXElement.AddItemAttribute("type", item.Value.GetType().Name);

                var value = item.Value as byte[];
                if (value == null)
                {
                    itemXElement.Add(new XAttribute("value", item.Value));
                }
            }
        }

        protected static object GetValue(XElement element)
        {
            // The case labels match the CLR Type.Name values written by AddValueAttribute. Any
            // other type falls to the default branch and is read back as 0.
            switch (element.AttributeStringValue("type"))
            {
                case "String":
                    return element.AttributeStringValue("value");
                case "Int64":
                    return Convert.ToInt64(element.AttributeStringValue("value"));
                case "Int32":
                    return Convert.ToInt32(element.AttributeStringValue("value"));
                case "Double":
                    // Only Double and Single are parsed with the invariant culture. Int64, Int32 and
                    // DateTime are parsed with the current culture.
                    return Convert.ToDouble(element.AttributeStringValue("value"), CultureInfo.InvariantCulture);
                case "Single":
                    return Convert.ToSingle(element.AttributeStringValue("value"), CultureInfo.InvariantCulture);
                case "DateTime":
                    return Convert.ToDateTime(element.AttributeStringValue("value"));
                case "Boolean":
                    // Only the exact lowercase string "true" becomes true.
                    return element.AttributeStringValue("value") == "true";
                case "Byte[]":
                    // Binary content is not stored in XML, so it is read back as an empty array.
                    return new byte[0];
                default:
                    return 0;
            }
        }
    }
}
