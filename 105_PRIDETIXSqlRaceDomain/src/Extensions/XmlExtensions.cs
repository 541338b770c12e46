using System.Xml.Linq;

namespace PRIDETIX.SqlRace.Domain.Extensions;

internal static class XmlExtensions
{
    public static string? AttributeNullableStringValue(this XElement element, string attributeName)
    {
        var attribute = element.Attribute(attributeName);
        if (attribute != null)
        {
            return attribute.Value;
        }
        return null;
    }

    /// <summary>
    /// A missing attribute gives empty; the numeric readers below give 0, and a malformed value
    /// throws from Convert.
    /// </summary>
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
            // A value that fits a short but matches no member still casts without error.
            return (SessionType)Convert.ToInt16(attribute.Value);
        }
        return SessionType.Type0;
    }

    public static byte AttributeByteValue(this XElement element, string attributeName)
    {
        var attribute = element.Attribute(attributeName);
        if (attribute != null)
        {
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
        // A missing attribute reads as false; anything other than "true" or "false" (any case)
        // throws.
        return attribute != null && Convert.ToBoolean(attribute.Value);
    }

    public static uint? AttributeNullableUintValue(this XElement element, string attributeName)
    {
        var attribute = element.Attribute(attributeName);
        if (attribute != null)
        {
            return Convert.ToUInt32(attribute.Value);
        }
        return null;
    }

    /// <summary>
    /// Yields nothing when the group element is missing or empty; evaluation is lazy.
    /// </summary>
    public static IEnumerable<XElement> MatchingElements(
        this XElement rootElement,
        string groupName,
        string itemName)
    {
        var groupElement = rootElement.Element(groupName);
        if (groupElement != null && groupElement.HasElements)
        {
            foreach (var childItemElement in groupElement.Elements(itemName))
            {
                yield return childItemElement;
            }
        }
    }
}
