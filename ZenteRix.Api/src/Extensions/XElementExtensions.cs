using System.Xml.Linq;

namespace ZenteRix.Api.Extensions
{
    public static class XElementExtensions
    {
        /// <summary>
        /// The value of the element's attribute; null when it has none.
        /// </summary>
        public static string GetAttributeValue(this XElement element, string attributeName)
        {
            return element.Attribute(attributeName)?.Value;
        }
    }
}
