/*
 * Converts a single item of type T to and from an XElement.
 */
using System.Xml.Linq;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
	internal interface IXmlSerializer<T>
    {
		T Deserialize(XElement data);
		XElement Serialize(T item);
    }
}
