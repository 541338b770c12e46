/*
 * Reads typed values from XML attributes and writes collections of items, error definitions and
 * maps as XML. Each reader returns a fixed default when the attribute is absent: zero, empty
 * string, null, false or SessionType.Type0. Present text is converted with Convert, so malformed
 * or out-of-range text throws instead of falling back. The map writers store number arrays as
 * invariant text that AttributeDoubleArrayValue parses back, and they add extra attributes for lap
 * and bilinear maps.
 */
using System.Xml.Linq;

namespace PRIDETIX.SqlRace.Domain.Extensions;

internal static class XmlExtensions
{
    /// <summary>
    /// Returns null for an absent attribute, so callers can tell it apart from one that is present
    /// but empty, which AttributeStringValue cannot.
    /// </summary>
    public static string? AttributeNullableStringValue(this XElement element, string attributeName)
    {
        var attribute = element.Attribute(attributeName);
        if (attribute != null)
        {
            return attribute.Value;
        }
        return null;
    }

    public static string AttributeStringValue(this XElement element, string attributeName)
    {
        var attribute = element.Attribute(attributeName);
        if (attribute != null)
        {
            return attribute.Value;
        }
        return string.Empty;
    }

    public static SessionType AttributeSessionTypeValue(this XElement element, string attributeName)
    {
        var attribute = element.Attribute(attributeName);
        if (attribute != null)
        {
            // The text is parsed as a 16-bit number and cast, so a number with no matching
            // SessionType member is still accepted.
            return (SessionType)Convert.ToInt16(attribute.Value);
        }
        return SessionType.Type0;
    }

    public static byte AttributeByteValue(this XElement element, string attributeName)
    {
        var attribute = element.Attribute(attributeName);
        if (attribute != null)
        {
            // Convert uses the current culture, and text outside 0 to 255 throws an
            // OverflowException.
            return Convert.ToByte(attribute.Value);
        }
        return 0;
    }

    public static long AttributeLongValue(this XElement element, string attributeName)
    {
        var attribute = element.Attribute(attributeName);
        if (attribute != null)
        {
            return Convert.ToInt64(attribute.Value);
        }
        return 0;
    }

    public static uint AttributeUintValue(this XElement element, string attributeName)
    {
        var attribute = element.Attribute(attributeName);
        if (attribute != null)
        {
            return Convert.ToUInt32(attribute.Value);
        }
        return 0;
    }

    public static int AttributeIntValue(this XElement element, string attributeName)
    {
        var attribute = element.Attribute(attributeName);
        if (attribute != null)
        {
            return Convert.ToInt32(attribute.Value);
        }
        return 0;
    }


    public static short AttributeShortValue(this XElement element, string attributeName)
    {
        var attribute = element.Attribute(attributeName);
        if (attribute != null)
        {
            return Convert.ToInt16(attribute.Value);
        }
        return 0;
    }

    public static bool AttributeBooleanValue(this XElement element, string attributeName)
    {
        var attribute = element.Attribute(attributeName);
        // An absent attribute gives false. Present text must be "True" or "False" in any letter
        // case, surrounding whitespace allowed, or Convert throws.
        return attribute != null && Convert.ToBoolean(attribute.Value);
    }

    public static uint? AttributeNullableUintValue(this XElement element, string attributeName)
    {
        var attribute = element.Attribute(attributeName);
        if (attribute != null)
        {
            // Unlike AttributeUintValue, an absent attribute gives null rather than zero.
            return Convert.ToUInt32(attribute.Value);
        }
        return null;
    }

    public static IEnumerable<XElement> MatchingElements(
        this XElement rootElement,
        string groupName,
        string itemName)
    {
        // Only the first child named groupName is searched, and only its direct children named
        // itemName are yielded; a missing group yields nothing. As an iterator, it reads nothing
        // until it is enumerated.
        var groupElement = rootElement.Element(groupName);
        if (groupElement != null && groupElement.HasElements)
        {
            foreach (var childItemElement in groupElement.Elements(itemName))
            {
                yield return childItemElement;
            }
        }
    }

    /// <summary>
    /// Adds the attribute when there is a value; a null value leaves the attribute out, so it
    /// reads back as empty.
    /// </summary>
    public static void AddItemAttribute(this XElement element, string attributeName, object value)
    {
        if (value != null)
        {
            element.Add(new XAttribute(attributeName, value));
        }
    }

    /// <summary>
    /// One element named after the item type, holding each item as its serializer writes it; the
    /// readers find the items through MatchingElements with that type name.
    /// </summary>
    public static XElement GetXml<T>(this IEnumerable<T> items, PRIDETIX.SqlRace.Domain.Serialization.IXmlSerializer<T> serializer)
    {
        return new XElement(typeof(T).Name, items.Select(serializer.Serialize));
    }

    /// <summary>
    /// The error definitions as errorDefinition elements under one ErrorDefinition element, with
    /// the attributes ErrorDefinition.CreateFromXml reads.
    /// </summary>
    public static XElement GetXml(this IEnumerable<ErrorDefinition> errorDefinitions)
    {
        // Null strings are written as empty, so a null text and an empty one produce the same XML.
        return new XElement("ErrorDefinition", errorDefinitions.Select(x => new XElement("errorDefinition",
            new XAttribute("name", x.ErrorDefinitionName ?? string.Empty),
            new XAttribute("group", x.Group ?? string.Empty),
            new XAttribute("currentErrorIdentifier", x.CurrentErrorIdentifier ?? string.Empty),
            new XAttribute("loggedErrorIdentifier", x.LoggedErrorIdentifier ?? string.Empty),
            new XAttribute("text", x.Text ?? string.Empty),
            new XAttribute("bit", x.Bit))));
    }

    /// <summary>
    /// The maps as map elements under one MapBase element; the type attribute names the map class
    /// that reads the element back.
    /// </summary>
    public static XElement GetXml(this IEnumerable<MapBase> maps)
    {
        return new XElement("MapBase", maps.Select(GetMapXml));
    }

    /// <summary>
    /// Same layout for lap maps under a LapMapBase element; GetMapXml adds each map's lapNumber.
    /// </summary>
    public static XElement GetXml(this IEnumerable<LapMapBase> maps)
    {
        return new XElement("LapMapBase", maps.Select(GetMapXml));
    }

    /// <summary>
    /// Doubles written by GetMapXml: invariant round-trip text separated by ';'. A missing or empty
    /// attribute gives an empty array.
    /// </summary>
    public static double[] AttributeDoubleArrayValue(this XElement element, string attributeName)
    {
        var text = element.AttributeStringValue(attributeName);
        // A null array written by GetDoublesText reads back as an empty array, not null. Example:
        // "1.5;2" gives {1.5, 2}, and any part that is not a number throws.
        return text.Length == 0
            ? new double[0]
            : text.Split(';').Select(x => double.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
    }

    private static XElement GetMapXml(MapBase map)
    {
        // Name is used as it is, and XAttribute rejects a null value, so every map needs a name.
        // The other text fields fall back to empty.
        var element = new XElement("map",
            new XAttribute("type", map.GetType().Name),
            new XAttribute("name", map.Name),
            new XAttribute("description", map.Description ?? string.Empty),
            new XAttribute("units", map.Units ?? string.Empty),
            new XAttribute("format", map.Format ?? string.Empty),
            new XAttribute("conversionXFunctionName", map.ConversionXFunctionName ?? string.Empty),
            new XAttribute("conversionValueFunctionName", map.ConversionValueFunctionName ?? string.Empty),
            new XAttribute("breakXPoints", GetDoublesText(map.BreakXPoints)),
            new XAttribute("values", GetDoublesText(map.Values)));

        if (map is LapMapBase lapMap)
        {
            element.Add(new XAttribute("lapNumber", lapMap.LapNumber));
        }

        // BilinearMap and LapBilinearMap each add the Y conversion name and Y break points; other
        // map types carry only the X data.
        switch (map)
        {
            case BilinearMap bilinearMap:
                element.Add(new XAttribute("conversionYFunctionName", bilinearMap.ConversionYFunctionName ?? string.Empty),
                    new XAttribute("breakYPoints", GetDoublesText(bilinearMap.BreakYPoints)));
                break;
            case LapBilinearMap lapBilinearMap:
                element.Add(new XAttribute("conversionYFunctionName", lapBilinearMap.ConversionYFunctionName ?? string.Empty),
                    new XAttribute("breakYPoints", GetDoublesText(lapBilinearMap.BreakYPoints)));
                break;
        }

        return element;
    }

    private static string GetDoublesText(IEnumerable<double> values)
    {
        // The "R" format writes each double so that parsing it gives the same value. The invariant
        // culture keeps '.' as the decimal mark, so it cannot clash with the ';' separator. Null
        // gives empty text.
        return values == null ? string.Empty : string.Join(";", values.Select(x => x.ToString("R", System.Globalization.CultureInfo.InvariantCulture)));
    }
}
